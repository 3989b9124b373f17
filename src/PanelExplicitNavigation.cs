using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif


public class PanelExplicitNavigation : MonoBehaviour
{
    [SerializeField] private bool m_FristSelectedByDefault = true;
    [SerializeField] private bool m_OverrideAnyway;
    [SerializeField] private bool m_IgnoreDisabled;

    [SerializeField] private bool m_ClearHighlightEveryTime;

    [SerializeField, Tooltip("Reassign on enabled")] private bool m_ExecuteOnEnable;
    [SerializeField, Tooltip("Delay in frames")] private int m_ExecuteDelay;

    private void OnValidate()
    {
        m_ExecuteDelay = Mathf.Max(m_ExecuteDelay, 0);
    }

    private void OnEnable()
    {
        if (m_ExecuteOnEnable)
        {
            StartCoroutine(OnEnableDelayed());
        }
    }

    private IEnumerator OnEnableDelayed()
    {
        for (int i = 0; i < m_ExecuteDelay; i++)
        {
            yield return null;
        }

        ReassignNavigation();
    }

    [ContextMenu("Reassign")]
    public void ReassignNavigation()
    {
        Navigation nav;
        Selectable sel;

        List<Selectable> selectables;

        if (m_IgnoreDisabled)
            selectables = GetChildSelectables().Where(x => x.gameObject.activeInHierarchy).ToList();
        else
            selectables = GetChildSelectables().ToList();

        if (m_FristSelectedByDefault && selectables.Count > 0)
        {
            GameObject go = selectables[0].gameObject;
            var highlight = go.GetComponent<HighlightOnInput>();
            if (!highlight)
            {
                highlight = go.AddComponent<HighlightOnInput>();
                highlight.highlight = go;
                highlight.startSelected = true;
                highlight.destroyOnDisable = m_ClearHighlightEveryTime;
            }
        }

#if UNITY_EDITOR
        Undo.RegisterCompleteObjectUndo(selectables.ToArray(), "Reassign Navigation");
#endif

        foreach (var selectable in selectables)
        {
            nav = selectable.navigation;
            nav.mode = Navigation.Mode.Explicit;

            sel = FindSelectable(selectable, selectables, Vector3.left);
            if (m_OverrideAnyway || sel)
            {
                nav.selectOnLeft = sel;
            }

            sel = FindSelectable(selectable, selectables, Vector3.right);
            if (m_OverrideAnyway || sel)
            {
                nav.selectOnRight = sel;
            }

            sel = FindSelectable(selectable, selectables, Vector3.up);
            if (m_OverrideAnyway || sel)
            {
                nav.selectOnUp = sel;
            }

            sel = FindSelectable(selectable, selectables, Vector3.down);
            if (m_OverrideAnyway || sel)
            {
                nav.selectOnDown = sel;
            }

            selectable.navigation = nav;
        }
    }

    private IEnumerable<Selectable> GetChildSelectables()
    {
        foreach (Transform item in transform)
        {
            var sel = item.GetComponent<Selectable>();
            if (!sel)
            {
                continue;
            }

            yield return sel;
        }
    }

    // For next selectable navigation.
    // The direction in local space.
    private static Selectable FindSelectable(Selectable target, List<Selectable> selectables, Vector3 localDir)
    {
        var space = target.transform;
        var worldDir = space.rotation * localDir;
        var from = space.TransformPoint(GetPointOnRectEdge(space as RectTransform, localDir));

        var maxScore = float.NegativeInfinity;
        Selectable result = null;

        for (int i = 0; i < selectables.Count; i++)
        {
            var selectable = selectables[i];

            if (selectable == target || selectable == null)
                continue;

            if (!selectable.IsInteractable())
                continue;

            var rect = selectable.transform as RectTransform;
            var center = rect != null ? (Vector3)rect.rect.center : Vector3.zero;
            var toPoint = selectable.transform.TransformPoint(center) - from;
            var dot = Vector3.Dot(worldDir, toPoint);

            if (dot <= 0f)
                continue;

            var score = dot / toPoint.sqrMagnitude;
            if (score > maxScore)
            {
                maxScore = score;
                result = selectable;
            }
        }

        return result;
    }

    // Returns point in local space
    private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
    {
        if (rect == null)
            return Vector3.zero;

        if (dir != Vector2.zero)
            dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));

        dir = rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
        return dir;
    }
}
