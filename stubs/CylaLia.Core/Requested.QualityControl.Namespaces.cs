// Replacement of the maker's framework (CylaLia.Core): a namespace that quality control files
// import but call nothing in (a namespace marker, as in Namespaces.cs).
namespace CylaLia.Core.UI.Events.Checks { internal static class NamespaceMarker { } }
namespace CylaLia.Core.UI.Report { internal static class NamespaceMarker { } }
