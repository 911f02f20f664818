// Replacement of the maker's framework (CylaLia.Core): namespaces that the Gantt part's files import
// but call nothing in; each holds one internal marker so that its `using` compiles.
namespace CylaLia.Core.UI.WPF.BaseClasses { internal static class NamespaceMarker { } }
