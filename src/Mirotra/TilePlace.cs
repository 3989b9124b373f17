using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// The slot that holds a tile.
    /// </summary>
    public class TilePlace : MonoBehaviour
    {
        /// <summary>
        /// The tile under this place; null for an empty place.
        /// </summary>
        public Tile Tile => GetComponentInChildren<Tile>();
    }
}
