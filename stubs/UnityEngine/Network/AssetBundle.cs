// Stand-in for Unity's AssetBundle: a bundle that WWW downloaded, alive until it is unloaded.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle() { }

        // Frees the bundle; the object then compares equal to null. With true, the assets loaded
        // from it would go too (none are loaded here).
        public void Unload(bool unloadAllLoadedObjects) { DestroyNow(); }
    }
}
