/*
 * Rotates by pointer drag: for the pointer that started the drag, each event takes the previous
 * and current hit points in pivot-local space, passes both through PlaneProj with m_Axis and adds
 * the signed angle between them around m_Axis to Angle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Mirotra
{
    public class Turnable : TurnableSimple
    {
        public override void OnDrag(PointerEventData eventData)
        {
            if (pointer != eventData.pointerId)
            {
                return;
            }

            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            var r = eventData.pointerCurrentRaycast;
            var p = pivot.InverseTransformPoint(r.worldPosition);

            var a = PlaneProj(origin, m_Axis);
            var b = PlaneProj(p, m_Axis);
            var c = Vector3.SignedAngle(a, b, m_Axis);

            Angle = Angle + c;

            // Keeping the new point makes each step incremental, so the angles of successive
            // events add up to the whole drag.
            origin = p;
        }
    }
}
