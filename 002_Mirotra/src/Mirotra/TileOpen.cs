// The Mirotra game's open-tile marker listed by the obsolete ShapeProfile, a project class missing from the repo.
using UnityEngine;

namespace Mirotra
{
    public class TileOpen : MonoBehaviour
    {
    }
}
