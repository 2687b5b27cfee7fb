// Stand-in for Unity's UnityEngine.Assertions namespace: the game names it in a using but calls
// nothing in it, so Assert has no members.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
