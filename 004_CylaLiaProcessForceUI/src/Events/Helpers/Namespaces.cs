// Namespaces that the pick order helper and the sales orders selector import but that hold none of
// the add-on's classes; each holds one internal marker so that the `using` compiles.
namespace CylaLia.ProcessForce.API.Events.Args { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.ProductionOrders { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.Database.DBDataSource { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.BinAllocation { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.UI.Layouts.QualityControl.QualityTest { internal static class NamespaceMarker { } }
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool.QualityControlTestPoolCustomFormatting { internal static class NamespaceMarker { } }
