/*
 * Provides helpers that scroll a ScrollRect so a given child element comes into view.
 * ContinueHereTarget turns the element's anchored position into a normalized scroll position.
 * ContinueHere jumps straight to that position, while ContinueHereAnimation eases there over 0.4
 * seconds.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class Selector : MonoBehaviour
{
    public ScrollRect scrollRect;

    [FormerlySerializedAs("contents"), SerializeField] private RectTransform m_Contents;
    /// <summary>
    /// Falls back to the scroll view's own content when no contents transform is assigned.
    /// </summary>
    protected RectTransform contents => m_Contents ? m_Contents : scrollRect.content;

    [System.Obsolete] public bool occluedObjects;

    protected void SetActiveAutoLayout(bool active)
    {
    }

    private bool ContinueHereTarget(RectTransform target, out Vector2 targetNormalizedPosition)
    {
        targetNormalizedPosition = Vector2.zero;
        if (!target)
        {
            return false;
        }

        var parent = scrollRect.content;

        // This is how much larger the content is than the viewport on each axis; an axis can
        // scroll only when its value is positive.
        Vector2 contentDiff = parent.rect.size - ((scrollRect.transform as RectTransform).rect.size);
        bool canMoveHorizontal = contentDiff.x > 0f;
        bool canMoveVertical = contentDiff.y > 0f;
        if (canMoveHorizontal || canMoveVertical)
        {
            Vector2 offset;

            var grid = parent.GetComponent<GridLayoutGroup>();
            // When the content has a GridLayoutGroup, its spacing is added as a margin around the
            // target.
            var slotSize = grid ? grid.spacing : Vector2.zero;

            var targetPivot = target.pivot;
            var targetRectSize = target.rect.size;
            // Example: a 100×50 target with pivot (0.5, 0.5), no grid, at anchoredPosition (300,
            // -200) gives (50, -25) - (300, -200) = (-250, 175).
            offset = new Vector2(targetRectSize.x * targetPivot.x + slotSize.x, -targetRectSize.y * targetPivot.y - slotSize.y) - target.anchoredPosition;

            if (canMoveHorizontal)
            {
                // Continuing the example with contentDiff.x = 500 gives -(-250 / 500) = 0.5,
                // clamped to the 0..1 range.
                targetNormalizedPosition.x = Mathf.Clamp01(-(offset.x / contentDiff.x));
            }

            if (canMoveVertical)
            {
                // ScrollRect's vertical position is 1 at the top, hence the inversion. With
                // contentDiff.y = 700, 175 / 700 = 0.25 gives 0.75.
                targetNormalizedPosition.y = 1f - Mathf.Clamp01(offset.y / contentDiff.y);
            }

            return true;
        }

        // Returns false when the content fits inside the view on both axes, so callers leave the
        // scroll position alone.
        return false;
    }

    protected void ContinueHere(RectTransform continueHere)
    {
        if (!scrollRect)
        {
            return;
        }

        Vector2 target;
        if (ContinueHereTarget(continueHere, out target))
        {
            scrollRect.normalizedPosition = target;
        }
    }

    protected IEnumerator ContinueHereAnimation(RectTransform continueHere)
    {
        if (!scrollRect)
        {
            yield break;
        }

        Vector2 target;
        if (ContinueHereTarget(continueHere, out target))
        {
            var from = scrollRect.normalizedPosition;
            const float duration = 0.4f;

            // t can overshoot duration on the last frame, but Vector2.Lerp clamps its factor to 1,
            // so the final frame lands exactly on the target.
            for (float t = 0; t < duration;)
            {
                t += Time.deltaTime;
                scrollRect.normalizedPosition = Vector2.Lerp(from, target, t / duration);

                yield return null;
            }
        }
    }
}
