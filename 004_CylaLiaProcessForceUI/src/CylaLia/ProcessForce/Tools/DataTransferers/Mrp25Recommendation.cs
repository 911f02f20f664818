/*
 * Carries one recommendation line: the item, its quantities, due date, vendor, warehouses, and
 * conversion factors and costs for its purchase, inventory and sales units. Three computed
 * properties derive the order details from this data. OrderType maps DocumentType to a one-letter
 * code. RecommendedQuantity and RecommendedUoMCode and RecommendedUoMName use purchase units for
 * the document types "22", "1470000113" and "540000006", and inventory units for any other type.
 * The constructor sets every settable string to empty and every number to zero, so until
 * DocumentType is assigned the computed properties fall back to their defaults.
 */
using System;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    class Mrp25Recommendation
    {
        /// <summary>
        /// Matching is exact and case-sensitive. Any DocumentType not listed, including the empty
        /// string the constructor sets, returns "P", the same letter as "22".
        /// </summary>
        public string OrderType
        {
            get
            {
                switch (DocumentType)
                {
                    case "1470000113":
                        return "R";
                    case "540000006":
                        return "Q";
                    case "22":
                        return "P";
                    case "1250000001":
                        return "T";
                    case "DORBEFEN_ManufacOrd":
                        return "W";
                    default:
                        return "P";
                }
            }
        }
        public string RecommendationId { get; set; }
        public string DocumentType { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public double InventoryQuantity { get; set; }
        public double AlreadyCreatedQuantity { get; set; }
        public string InventoryUoM { get; set; }
        public string RevisionCode { get; set; }
        public string RevisionName { get; set; }
        public DateTime DueDate { get; set; }
        public string VendorCode { get; set; }
        public string VendorName { get; set; }
        public double VendorPrice { get; set; }
        public string VendorCurrency { get; set; }
        
        public string UoMBaseGroupId { get; set; }
        public string UoMBaseGroup { get; set; }
        public string PurchaseUoMCode { get; set; }
        public string PurchaseUoMName { get; set; }
        public double PurchaseUoMQtyToBaseUoMQty { get; set; }
        public double PurchaseUoMCost { get; set; }
        
        public string  InventoryUoMCode { get; set; }
        public string  InventoryUoMName { get; set; }
        public double InventoryUoMQtyToBaseUoMQty { get; set; }
        public double  InventoryUoMCost { get; set; }

        public string SalesUoMCode { get; set; }
        public string SalesUoMName { get; set; }
        public double SalesUoMQtyToBaseUoMQty { get; set; }
        public double SalesUoMCost { get; set; }
       
        
        public double RecommendedQuantity
        {
            get
            {
                // For these three types, the outstanding quantity is divided by the purchase
                // factor. For example, inventory 120, already created 20 and factor 10 gives 10. A
                // factor of zero or less returns the undivided 100 and never divides by zero.
                if (DocumentType == "22" ||
                    DocumentType == "1470000113" ||
                    DocumentType == "540000006")
                {
                    if (PurchaseUoMQtyToBaseUoMQty <= 0) return InventoryQuantity - AlreadyCreatedQuantity;
                    return (InventoryQuantity - AlreadyCreatedQuantity) / (PurchaseUoMQtyToBaseUoMQty);
                }
                else
                {
                    // The result is not clamped, so it is negative when AlreadyCreatedQuantity
                    // exceeds InventoryQuantity.
                    return InventoryQuantity - AlreadyCreatedQuantity;
                }
            }
        }

        public string RecommendedUoMCode
        {
            get
            {
                if (DocumentType == "22" ||
                    DocumentType == "1470000113" ||
                    DocumentType == "540000006")
                {
                    // A null or empty purchase code falls back to the inventory code.
                    return string.IsNullOrEmpty(PurchaseUoMCode) ? InventoryUoMCode : PurchaseUoMCode;
                }
                else
                {
                    return InventoryUoMCode ;
                }
            }
        }
        public string RecommendedUoMName
        {
            get
            {
                if (DocumentType == "22" ||
                    DocumentType == "1470000113" ||
                    DocumentType == "540000006")
                {
                    // This tests the name on its own, so a set purchase code with an empty
                    // purchase name still returns the inventory name.
                    return string.IsNullOrEmpty(PurchaseUoMName) ? InventoryUoMName : PurchaseUoMName;
                }
                else
                {
                    return InventoryUoMName ;
                }
            }
        }
        public string FromWarehouseCode { get; set; }
        public string ToWarehouseCode { get; set; }

        public Mrp25Recommendation()
        {
            RecommendationId = "";
            DocumentType = "";
            ItemCode = "";
            ItemName = "";
            InventoryQuantity = 0;
            AlreadyCreatedQuantity = 0;
            InventoryUoM = "";
            RevisionCode = "";
            RevisionName = "";
            // default(DateTime) is DateTime.MinValue, which marks a due date that was never set.
            DueDate = default(DateTime);
            VendorCode = "";
            VendorName = "";
            VendorPrice = 0;
            VendorCurrency = "";

            UoMBaseGroupId="";
            UoMBaseGroup = "";
            PurchaseUoMCode = "";
            PurchaseUoMName = "";
            PurchaseUoMQtyToBaseUoMQty = 0;
            PurchaseUoMCost = 0;

            InventoryUoMCode = "";
            InventoryUoMName = "";
            InventoryUoMQtyToBaseUoMQty = 0;
            InventoryUoMCost = 0;

            SalesUoMCode = "";
            SalesUoMName = "";
            SalesUoMQtyToBaseUoMQty = 0;
            SalesUoMCost = 0;

            FromWarehouseCode = "";
            ToWarehouseCode = "";
        }

    }
}
