// Namespaces that the manufacturing order, operation, resource and routing files import but that hold
// none of the built classes (yet); each holds one internal marker so that the `using` compiles.
namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationRelationPert { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingMaterialReport { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRule { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderProductScheduling { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Helpers.Forms { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Distribution { internal static class NamespaceMarkerMo { } }
namespace CylaLia.ProcessForce.API.Technology { internal static class NamespaceMarkerMo { } }
namespace CylaLia.Core.UI.Events.MenuEvents { internal static class NamespaceMarkerMo { } }
namespace PostSharp.Patterns.Diagnostics.Backends.CylaLia { internal static class NamespaceMarkerMo { } }
