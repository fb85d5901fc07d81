// Stand-in for Super Tilemap Editor (STETilemap component and Tileset asset): the tilemap only keeps which tileset it shows.
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tileset
    {
    }

    public class STETilemap : MonoBehaviour
    {
        public Tileset Tileset { get; set; }
    }
}
