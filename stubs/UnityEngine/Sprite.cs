// Stand-in for UnityEngine.Sprite: a piece of art; missing art is a blank one made in code, new Sprite { name = ... }.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
