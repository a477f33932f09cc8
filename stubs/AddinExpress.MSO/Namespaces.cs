// Stand-in for Add-in Express: the AddinExpress.Utils and AddinExpress.Extensions namespaces, which callers
// import but take no member from.
namespace AddinExpress.Utils
{
	internal static class NamespaceMarker
	{
	}
}

namespace AddinExpress.Extensions
{
	internal static class NamespaceMarker
	{
	}
}
