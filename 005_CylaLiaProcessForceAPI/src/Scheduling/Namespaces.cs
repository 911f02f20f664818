// Namespaces of the scheduling engine that the files import but call nothing in (as far as the
// built files go); each holds one internal marker so that its `using` compiles.
namespace CylaLia.ProcessForce.Scheduling.Gantt { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.Scheduling.Library { internal static class NamespaceMarker { } }
