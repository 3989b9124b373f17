using System.Collections;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rebuilds this RectTransform's layout once on each enable while the on-enable option is set, after
/// an optional wait measured in frames.
/// </summary>
public class AutoRebuildLayout : MonoBehaviour
{
    [SerializeField, Tooltip("Delay in frames")] private int m_Delay;
    [SerializeField] private bool m_Immediate = true;
    [SerializeField] private bool m_OnEnable = true;

    private void OnEnable()
    {
        if (m_OnEnable)
            StartCoroutine(DelayedRebuild());
    }
          
    private IEnumerator DelayedRebuild()
    {
        for (int i = 0; i < m_Delay; i++)
        {
            yield return null;
        }

        // Immediate rebuilds happen in this frame; otherwise the rebuild is only queued for the
        // next layout pass.
        if (m_Immediate)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }
        else
        {
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }
}
