// Stand-in for the SimpleJSON library (namespace SimpleJSON), for running the game's scripts without Unity.
// The game's files import the namespace but call none of its members.
namespace SimpleJSON
{
    internal static class NamespaceMarker
    {
    }
}
