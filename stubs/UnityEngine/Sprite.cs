// Stand-in for Unity's Sprite: an image asset that UI images show; the game only hands sprites
// around by reference.
namespace UnityEngine
{
    public sealed class Sprite : Object { }
}
