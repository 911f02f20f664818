// Namespaces that the bill of materials handlers import but that hold none of the built classes; each
// holds one internal marker so that the `using` compiles. No member is declared here.
namespace Bean_Documents.BillOfMaterials { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind { internal static class NamespaceMarker { } }
