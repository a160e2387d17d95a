// Stand-in for UnityEngine.Sprite: a piece of art, cut from a texture; missing art is a blank one made in code, new Sprite { name = ... }.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => new Sprite { texture = texture };
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }
}
