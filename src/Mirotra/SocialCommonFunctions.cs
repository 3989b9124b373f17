/*
 * Component whose public Rate method simply forwards to RatingMananger.Rate.
 */
using UnityEngine;

namespace Mirotra
{
    public class SocialCommonFunctions : MonoBehaviour
    {
        /// <summary>
        /// Rate game
        /// </summary>
        public void Rate()
        {
            RatingMananger.Rate();
        }
    }
}
