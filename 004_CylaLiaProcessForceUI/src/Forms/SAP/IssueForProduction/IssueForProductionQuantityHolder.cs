/*
 * Carries one item's quantities for a manufacturing order line: the order entry, item code, line
 * id, a result quantity and a summed quantity. All of them are set in the constructor and can be
 * written again afterwards.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.SAP.IssueForProduction
{
    /// <summary>
    /// These are the objects that
    /// IssueForProductionDataHolder.IssueForProductionActualQuantityValues keeps in its lists.
    /// </summary>
    class IssueForProductionQuantityHolder
    {
        private int manufacturingOrderDocEntry;
        private String itemCode;
        private int itemLineId;
        private double itemResultQuantity;
        private double itemSummedQuantity;

        /// <summary>
        /// Values are stored as given, without checks, so negative or NaN quantities and a null
        /// item code are kept.
        /// </summary>
        public IssueForProductionQuantityHolder(int manufacturingOrderDocEntry, string itemCode, int itemLineId, double itemResultQuantity, double itemSummedQuantity)
        {
            this.manufacturingOrderDocEntry = manufacturingOrderDocEntry;
            this.itemCode = itemCode;
            this.itemLineId = itemLineId;
            this.itemResultQuantity = itemResultQuantity;
            this.itemSummedQuantity = itemSummedQuantity;
        }

        public int ManufacturingOrderDocEntry { get => manufacturingOrderDocEntry; set => manufacturingOrderDocEntry = value; }
        public string ItemCode { get => itemCode; set => itemCode = value; }
        public int ItemLineId { get => itemLineId; set => itemLineId = value; }
        public double ItemResultQuantity { get => itemResultQuantity; set => itemResultQuantity = value; }
        public double ItemSummedQuantity { get => itemSummedQuantity; set => itemSummedQuantity = value; }
    }
}
