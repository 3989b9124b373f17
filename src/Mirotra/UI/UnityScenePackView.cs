/*
 * Fills a list of level tiles for one scene pack and scrolls to the saved checkpoint. When a pack
 * is assigned, Start runs Build as a coroutine. Build sizes the children to the level count, sets
 * each tile from saved level data, wires its button, waits a frame for layout, then runs ScrollTo
 * on the checkpoint tile. Clicking an unlocked tile loads its scene, while a locked tile shakes
 * instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Mirotra.UI;

namespace Mirotra.UI
{
    public class UnityScenePackView : MonoBehaviour
    {
        [Header("Pack")]
        [SerializeField] private UnityScenePack m_DisplayingUnityScenePack;

        [Header("View")]
        [FormerlySerializedAs("scrollRect")]
        [SerializeField] private ScrollRect m_ScrollRect;
        [SerializeField] private GameObject m_Template;
        [SerializeField] private UnityScenePackView m_LoadAsyncThisAfter;

        public UnityScenePack DisplayingUnityScenePack
        {
            get { return m_DisplayingUnityScenePack; }
        }

        private void Start()
        {
            // Without a pack, the view disables itself and builds nothing.
            if (!m_DisplayingUnityScenePack)
            {
                enabled = false;
                return;
            }

            StartCoroutine(Build(m_DisplayingUnityScenePack));
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public IEnumerator Build(UnityScenePack pack)
        {
            var levels = pack.Levels;
            var length = levels.Length;
            var cont = LevelDataHelper.GetCheckpoint();
            var rect = transform as RectTransform;

            // The loop reads children 0 through length-1 and expects each one to carry a
            // SceneElementItem.
            rect.ResizeChildCount(length);

            // Stays null unless an unlocked level matches the checkpoint, and in that case
            // ScrollTo does nothing.
            RectTransform here = null;
            
            for (int i = 0; i < length; i++)
            {
                var scene = pack.Levels[i];
                var levelName = scene.Name;
                var levelData = LevelDataHelper.GetLevelDataByName(levelName);
                var item = rect.GetChild(i).GetComponent<SceneElementItem>();
                
                item.Number = scene.SceneNumber;
                // Cleared on every tile first, so tiles reused from an earlier build lose any old
                // marker.
                item.Continue = false;
                
                if (levelData.unlocked)
                {
                    item.IsLocked = false;
                    // Loaded from Resources/Thumbnails/<level name>; a missing sprite gives null,
                    // which leaves the image without a sprite.
                    item.Thumbnail = Resources.Load<Sprite>($"Thumbnails/{levelName}");
                    item.ObjectivesCount = levelData.ObjectivesCount;
                    item.CompletedObjectivesCount = levelData.CompletedObjectivesCount;
                    
                    // Only an unlocked level can become the scroll target, and if several match,
                    // the last one wins.
                    if (cont.Equals(levelName))
                    {
                        here = item.rectTransform;
                        item.Continue = true;
                    }
                }
                else
                {
                    item.IsLocked = true;
                }
                
                AssingElementCallback(item, scene);
            }

            // Marking the layout and waiting one frame lets positions and the content size settle
            // before ScrollTo reads them.
            LayoutRebuilder.MarkLayoutForRebuild(rect);

            yield return null;
            
            yield return StartCoroutine(ScrollTo(here));
        }

        private void AssingElementCallback(SceneElementItem item, UnityScene scene)
        {
            var button = item.Button;
            // Clearing the listeners first keeps a rebuild from stacking several load callbacks on
            // one button.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => ElementCallback(item, scene));
        }
        
        private void ElementCallback(SceneElementItem item, UnityScene scene)
        {
            if (item.IsLocked)
            {
                item.rectTransform.shake(0.5f, Vector3.right * 20, GoShakeType.Position, 1, true);
                return;
            }
         
            scene.Load();
        }

        private IEnumerator ScrollTo(RectTransform item)
        {
            if (!item)
            {
                yield break;
            }

            var content = m_ScrollRect.content;
            // This is the offset of the item's top edge below its anchor, minus a 20-unit margin.
            // For example, with pivot 0.5, height 100 and anchored y -250, the top edge is 200
            // below, which gives 180.
            var contentPositionY = -item.sizeDelta.y * item.pivot.y - item.anchoredPosition.y - 20;
            var contentSizeY = content.sizeDelta.y;
            var scrollRectSizeY = (m_ScrollRect.transform as RectTransform).sizeDelta.y;

            // This is the scroll range; when the content fits inside the view, maxY is 0 or less
            // and nothing scrolls.
            var maxY = contentSizeY - scrollRectSizeY;

            if (maxY > 0)
            {
                var from = m_ScrollRect.normalizedPosition;
                // Normalized 1 is the top, so an offset of 180 with maxY 600 gives 1 - 0.3 = 0.7.
                // Offsets beyond the range clamp to the bottom.
                var to = new Vector2(0, 1 - Mathf.Clamp01(contentPositionY / maxY));
                var duration = 0.25f;
                float t = 0;

                // The scroll eases over 0.25 seconds; t / duration may pass 1 on the last frame,
                // but Vector2.Lerp clamps it, so the scroll ends exactly at the target.
                while (t < duration)
                {
                    t += Time.deltaTime;
                    m_ScrollRect.normalizedPosition = Vector2.Lerp(from, to, t / duration);
                    yield return null;
                }
            }
        }
    }
}
