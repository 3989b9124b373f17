// The Mirotra game's rating link, a project class missing from the repo, written from its caller.
using UnityEngine;

namespace Mirotra
{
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
