// Namespaces that 001's files import but call nothing in: one internal marker each, so that their
// `using` compiles.
namespace CylaLia.ProcessForce.Attributes { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.Database.Costing { internal static class NamespaceMarker { } }
