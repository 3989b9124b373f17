/*
 * Shows frame rate as "average/min/max" on a uGUI Text, a TextMeshPro text or both on the same
 * object, refreshed every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Mirotra
{
    public class DebugFPS : MonoBehaviour
    {
        Text uguitext;
        TMP_Text tmptext;

        int index;
        /// <summary>
        /// Min and max cover the whole run, not just the window.
        /// </summary>
        float min = float.MaxValue;
        float max = float.MinValue;
        /// <summary>
        /// Ring buffer of the last 32 readings; until it fills, the zero slots pull the average
        /// down, so 8 frames at 60 fps average to 480 / 32 = 15.
        /// </summary>
        float[] array = new float[32];

        void Start()
        {
            uguitext = GetComponent<Text>();
            tmptext = GetComponent<TMP_Text>();
        }

        void Update()
        {
            float fps = 1.0f / Time.deltaTime;
            min       = Mathf.Min(min, fps);
            max       = Mathf.Max(max, fps);
            array[index] = fps;
            index = (index + 1) % array.Length;

            var avg = 0.0f;
            for (int i = 0; i < array.Length; i++)
            {
                avg += array[i];
            }
            avg /= array.Length;

            var text = string.Format("{0}/{1}/{2}", Mathf.RoundToInt(avg), Mathf.RoundToInt(min), Mathf.RoundToInt(max));
            if (uguitext)
            {
                uguitext.text = text;
            }

            if (tmptext)
            {
                tmptext.text = text;
            }
        }
    }
}
