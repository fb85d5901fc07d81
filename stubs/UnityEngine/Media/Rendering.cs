// Stand-in for UnityEngine's 2D rendering assets and SpriteRenderer: plain state, nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1f, 1f);
        public int sortingOrder;
        public bool enabled = true;
    }
}
