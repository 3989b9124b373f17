using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// The lock: acts on every Tile under it.
    /// </summary>
    public class Shape : SimpleBehaviour
    {
        public bool Interactive
        {
            set
            {
                foreach (var tile in GetComponentsInChildren<Tile>(true))
                {
                    tile.Interactive = value;
                }
            }
        }

        /// <summary>
        /// Puts every tile in the Scrambled state, so the player can turn them.
        /// </summary>
        public void Scramble()
        {
            foreach (var tile in GetComponentsInChildren<Tile>(true))
            {
                tile.Scramble();
            }
        }
    }
}
