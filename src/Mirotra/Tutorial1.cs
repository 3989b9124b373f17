/*
 * Drives a tutorial step. At start the hint text and scramble-button images are hidden, and
 * TileFocused reveals them and fires the animator's "Memorize" trigger. UserScramble unfocuses the
 * camera, fires "Play", closes the Locker's animator, waits two seconds, then scrambles the
 * Locker. Solved deactivates the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Descrição da lógica utilizada no Tutorial_1 e Tutorial_1a
///   - Mostra as posições de peças para o user
///   - Peças do Tutorial_1 devem mostrar e esconder controles (demora que cada tutorial mostra)
/// </summary>
namespace Mirotra
{
    public class Tutorial1 : SimpleBehaviour
    {
        public Shape Locker;
        public MirotraCameraMananger Camera;
        public TMP_Text Text;
     
        [Header("Scramble Button")]
        [FormerlySerializedAs("Scramble")]
        public List<Image> Images = new List<Image>();

        /// <summary>
        /// Hides the prompt so the text and images appear only after TileFocused runs.
        /// </summary>
        void Start()
        {
            Text.enabled = false;
            foreach (var image in Images)
            {
                image.enabled = false;

            }
        }

        public void TileFocused()
        {
            StartCoroutine(TileFocused_Function());
        }

        IEnumerator TileFocused_Function()
        {
            Text.enabled = true;
            foreach (var image in Images)
            {
                image.enabled = true;

            }
            animator.SetTrigger("Memorize");
            yield break;

        }
        public void UserScramble()
        {
            StartCoroutine(UserScramble_Function());
        }
        IEnumerator UserScramble_Function()
        {
            Camera.Unfocus();

            animator.SetTrigger("Play");

            Locker.animator.SetTrigger("Close");
            // Gives the Locker's Close trigger two seconds to play before Scramble runs.
            yield return new WaitForSeconds(2);
            Locker.Scramble();
            yield break;
        }
        public void Solved()
        {
            // Deactivating the GameObject also stops any coroutine still running on it.
            gameObject.SetActive(false);
        }
    }
}
