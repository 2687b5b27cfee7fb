// Stand-in for Unity's IMGUI Event: the game only names the type (an unused field).
namespace UnityEngine
{
    public sealed class Event { }
}
