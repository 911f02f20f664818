// Replacement of the maker's framework (CylaLia.Core): namespaces that the add-on's files import and that
// hold nothing they use (the time recording reasons screen's initializer imports them).
namespace CylaLia.Core.ProcessForce.Utils { internal static class NamespaceMarkerMo { } }
namespace CylaLia.Core.ProcessForce.Preferences { internal static class NamespaceMarkerMo { } }
namespace CylaLia.Core.UI.ExceptionForm { internal static class NamespaceMarkerMo { } }
