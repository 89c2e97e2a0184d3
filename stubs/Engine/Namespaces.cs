// Stand-ins (not the real plug-ins): namespaces the game's files import and use nothing from.
// A namespace exists only with a type in it, so each holds one internal marker.
namespace P31RestKit
{
    internal static class Marker
    {
    }
}

namespace Io31.LayeredSimulation
{
    internal static class Marker
    {
    }
}

namespace I2.Loc
{
    internal static class Marker
    {
    }
}

namespace UnityEngine.UI
{
    internal static class Marker
    {
    }
}

namespace UnityEngine.Purchasing
{
    internal static class Marker
    {
    }
}
