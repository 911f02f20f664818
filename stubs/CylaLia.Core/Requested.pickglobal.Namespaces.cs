// Replacement of the maker's framework (CylaLia.Core): namespaces that the pick order helper imports
// (under an alias) but calls nothing in; each holds one internal marker so that its `using` compiles.
namespace CylaLia.Core.CoreGod { internal static class NamespaceMarker { } }
namespace CylaLia.Core.UI.Tools.BaseForm { internal static class NamespaceMarker { } }
