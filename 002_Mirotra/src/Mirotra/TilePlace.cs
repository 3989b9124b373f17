// The Mirotra game's slot that holds a tile, a project class missing from the repo, written from its callers.
using UnityEngine;

namespace Mirotra
{
    public class TilePlace : MonoBehaviour
    {
        /// <summary>
        /// The tile under this place; null for an empty place.
        /// </summary>
        public Tile Tile => GetComponentInChildren<Tile>();
    }
}
