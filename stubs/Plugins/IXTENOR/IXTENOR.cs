// Stands in for the IXTENOR library's namespace. The game imports it (using IXTENOR;) but uses none of its types,
// so the namespace only has to exist: it holds one internal marker type and nothing else.
namespace IXTENOR
{
    internal static class NamespaceMarker
    {
    }
}
