/*
 * Asset that holds lists of TileOpen and Tile entries, marked Obsolete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirotra
{
    [Obsolete]
    [CreateAssetMenu(menuName = "Mirotra/Shape Profile")]
    public class ShapeProfile : ScriptableObject
    {
        public List<TileOpen> Open;
        public List<Tile> Tiles;
    }
}
