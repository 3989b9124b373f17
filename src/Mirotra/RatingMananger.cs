using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// The rating link.
    /// </summary>
    public static class RatingMananger
    {
        /// <summary>
        /// Opens the game's store page named by "rating.url" in Config.json.
        /// </summary>
        public static void Rate()
        {
            Application.OpenURL(Config.LookString("rating.url"));
        }
    }
}
