using UnityEngine;

namespace Mirotra
{
    /// <summary>
    /// The open-tile marker listed by the obsolete ShapeProfile.
    /// </summary>
    public class TileOpen : MonoBehaviour
    {
    }
}
