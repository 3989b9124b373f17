/*
 * Refreshes a pack title when a horizontal scroll snap changes screen. OnSwap is subscribed in
 * Start and also called once for the start screen. It records the UnityScenePackView under the new
 * screen and restarts a delayed coroutine that fires an animator trigger. SwapPage copies the
 * recorded pack's title into the label, so the text changes only when SwapPage is called, not at
 * the moment of the swap.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Mirotra.UI
{
    public class SwapPackTitle : MonoBehaviour
    {
        [SerializeField] private HorizontalScrollSnap m_HorizontalScrollSnap;
        [SerializeField] private TMP_Text m_PackTitle;
        [SerializeField] private Animator m_Animator;
        [SerializeField] private string m_SwapTrigger = "SWAP";
        [SerializeField] private int m_StartScreenId;
        [SerializeField] private float m_Wait = 0.2f;

        private UnityScenePackView _currentUnityScenePackView;
        private int _currentScreen;

        private void Start()
        {
            // Starting at -1 keeps the initial OnSwap for a non-negative start screen from being
            // skipped as a repeat.
            _currentScreen = -1;
            if (!m_Animator)
            {
                m_Animator = GetComponent<Animator>();
            }
            
            m_HorizontalScrollSnap.onScreenChange += OnSwap;
            // A placeholder shown until SwapPage first writes a title.
            m_PackTitle.text = "...";
            OnSwap(m_StartScreenId);
        }

        private Coroutine _waiting;

        private void OnSwap(int currentScreen)
        {
            // Repeated events for the same screen are ignored, so the trigger is not fired again.
            if (_currentScreen == currentScreen)
            {
                return;
            }

            _currentScreen = currentScreen;
            
            // This can be null when the screen has no pack view, and SwapPage checks for that.
            _currentUnityScenePackView = m_HorizontalScrollSnap.GetScreen(currentScreen).GetComponentInChildren<UnityScenePackView>();
            
            // Restarting the wait means a quick run of swaps fires the trigger only once, m_Wait
            // seconds after the last one.
            if (_waiting != null)
            {
                StopCoroutine(_waiting);
            }

            _waiting = StartCoroutine(WaitToAnimate());
        }

        private IEnumerator WaitToAnimate()
        {
            yield return new WaitForSeconds(m_Wait);
            
            if (m_Animator)
            {
                m_Animator.SetTrigger(m_SwapTrigger);
            }
        }

        public void SwapPage()
        {
            if (!_currentUnityScenePackView)
            {
                return;
            }

            if (m_PackTitle)
            {
                m_PackTitle.text = _currentUnityScenePackView.DisplayingUnityScenePack.Title.Value;
            }
        }
    }
}
