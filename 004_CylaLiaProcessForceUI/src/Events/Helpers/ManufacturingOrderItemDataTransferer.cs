/*
 * Wraps manufacturing order item rows in a list, each row holding six plain strings. The wrapper
 * can start empty, start with exactly one row built from six separate values, or take over a list
 * the caller already has. No value is parsed or checked, so any string, including null, passes
 * through unchanged.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers {
    /// <summary>
    /// The constructor chosen decides whether the list is new or shared with the caller.
    /// </summary>
    internal class ManufacturingOrderItemDataTransferer {
        private List<ManufacturingOrderItemData> manufacturingOrderItems;

        public ManufacturingOrderItemDataTransferer() {
            manufacturingOrderItems = new List<ManufacturingOrderItemData>();
        }

        /// <summary>
        /// Always yields a list of exactly one row, built from the six arguments in order.
        /// </summary>
        public ManufacturingOrderItemDataTransferer(string manufacturingOrderDocEntry, string itemCode, string itemDescription, string itemLineId, string itemQuantity, string itemWarehouse) {
            manufacturingOrderItems = new List<ManufacturingOrderItemData>();

            manufacturingOrderItems.Add(new ManufacturingOrderItemData(
                manufacturingOrderDocEntry: manufacturingOrderDocEntry,
                itemCode: itemCode,
                itemDescription: itemDescription,
                itemLineId: itemLineId,
                itemQuantity: itemQuantity,
                itemWarehouse: itemWarehouse)
             );
        }

        /// <summary>
        /// Keeps the caller's list reference itself, so changes made through either side show in
        /// both; a null argument is stored as null.
        /// </summary>
        public ManufacturingOrderItemDataTransferer(List<ManufacturingOrderItemData> manufacturingOrderItems) {
            this.manufacturingOrderItems = manufacturingOrderItems;
        }

        /// <summary>
        /// The setter swaps the whole list rather than adding to it.
        /// </summary>
        public List<ManufacturingOrderItemData> ManufacturingOrderItems { get => manufacturingOrderItems; set => manufacturingOrderItems = value; }
    }

    /// <summary>
    /// A quantity such as "2.5" stays text here; any conversion is left to whoever reads it.
    /// </summary>
    internal class ManufacturingOrderItemData {
        string manufacturingOrderDocEntry;
        string itemCode;
        string itemDescription;
        string itemLineId;
        string itemQuantity;
        string itemWarehouse;

        public ManufacturingOrderItemData(string manufacturingOrderDocEntry, string itemCode, string itemDescription, string itemLineId, string itemQuantity, string itemWarehouse) {
            this.manufacturingOrderDocEntry = manufacturingOrderDocEntry;
            this.itemCode = itemCode;
            this.itemDescription = itemDescription;
            this.itemLineId = itemLineId;
            this.itemQuantity = itemQuantity;
            this.itemWarehouse = itemWarehouse;
        }

        public string ManufacturingOrderDocEntry { get => manufacturingOrderDocEntry; set => manufacturingOrderDocEntry = value; }
        public string ItemCode { get => itemCode; set => itemCode = value; }
        public string ItemDescription { get => itemDescription; set => itemDescription = value; }
        public string ItemLineId { get => itemLineId; set => itemLineId = value; }
        public string ItemQuantity { get => itemQuantity; set => itemQuantity = value; }
        public string ItemWarehouse { get => itemWarehouse; set => itemWarehouse = value; }
    }
}
