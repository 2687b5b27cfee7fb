// Stand-in for Prime31's P31.RestKit namespace: the game only names it in a using, so it holds
// nothing that is called.
namespace P31.RestKit
{
    class RestKitNamespace { }
}
