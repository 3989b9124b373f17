using UnityEngine;
using UnityEngine.EventSystems;

namespace Mirotra
{
    /// <summary>
    /// Keeps the dragging pointer and its pivot-local start point; subclasses turn Angle as it moves.
    /// </summary>
    public abstract class TurnableSimple : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        protected const int NoPointer = int.MinValue;

        [SerializeField] private Transform m_Pivot;
        [SerializeField] protected Vector3 m_Axis = Vector3.up;
        [SerializeField] private float m_Angle;

        protected Vector3 origin;
        protected int pointer = NoPointer;

        /// <summary>
        /// The space the drag is read in; when none is set, the parent, the space Angle turns in.
        /// </summary>
        protected Transform pivot => m_Pivot ? m_Pivot : transform.parent;

        /// <summary>
        /// Degrees about m_Axis; setting it sets the local rotation.
        /// </summary>
        public float Angle
        {
            get => m_Angle;
            set
            {
                m_Angle = value;
                transform.localRotation = Quaternion.AngleAxis(value, m_Axis);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            pointer = eventData.pointerId;
            origin = pivot.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition);
        }

        public abstract void OnDrag(PointerEventData eventData);

        public void OnEndDrag(PointerEventData eventData)
        {
            if (pointer == eventData.pointerId)
            {
                pointer = NoPointer;
            }
        }

        /// <summary>
        /// The point projected onto the plane through the origin with that normal.
        /// </summary>
        protected static Vector3 PlaneProj(Vector3 point, Vector3 normal)
        {
            return point - normal * (Vector3.Dot(point, normal) / normal.sqrMagnitude);
        }
    }
}
