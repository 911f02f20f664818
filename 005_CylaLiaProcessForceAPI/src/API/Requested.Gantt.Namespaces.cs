// Namespaces of the product's API that the Gantt part's files import but call nothing in; each
// holds one internal marker so that its `using` compiles. No public member is declared here.
namespace CylaLia.ProcessForce.API.Constants.Tables { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.DLHPS { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Dialogs { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Shortages { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Tools.Engine { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.API.Tools.GanttAPI { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.Data.Finals { internal static class NamespaceMarker { } }
namespace CylaLia.Models.Enumerations { internal static class NamespaceMarker { } }
