// Namespaces of this part that the first commit's files import but call nothing in (as far as the
// built files go); each holds one internal marker so that its `using` compiles.
// No public member is declared here.
namespace CylaLia.ProcessForce.UI.Events.SAP.None { internal static class NamespaceMarker { } }
