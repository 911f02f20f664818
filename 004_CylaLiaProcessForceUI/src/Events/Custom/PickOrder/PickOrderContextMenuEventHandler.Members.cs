/*
 * Holds one substitute candidate of the pick order's substitute selector: its item, revision,
 * type, ratio, stock, required and base document quantities and warehouse, as the pick order
 * context menu handler fills and reads it.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    internal partial class PickOrderContextMenuEventHandler
    {
        // One row of the substitute selector, as PickOrderContextMenuEventHandler.MenuEvents fills and reads it.
        internal partial class Substitute
        {
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            public string Type { get; set; }
            public double Ratio { get; set; }
            public double InStock { get; set; }
            public double RequiredQuantity { get; set; }
            public string WarehouseCode { get; set; }
            public double BaseDocumentQuantity { get; set; }
        }
    }
}
