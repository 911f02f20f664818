/*
 * Carries one manufacturing order row's values: its keys, item, status, planned quantity, required
 * date and linked sales order line. They are held in public mutable fields, and the constructor
 * sets all of them.
 */
using CylaLia.Core.Translations;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    class ManufacturingOrderDataTransferer
    {
        public int RowNo;
        public int DocEntry;
        public int DocNum;
        public int LineNo;
        public string ItemCode;
        public string ItemName;
        public string MORStatus;
        public double MORPlannedQuantity;
        public DateTime MORRequiredDate;
        public int SalesOrderLineNumber;
        /// <summary>
        /// Holds translated display text, not a bool.
        /// </summary>
        public string IsViaMRP;

        public ManufacturingOrderDataTransferer(int rowNo, int docEntry, int docNum, int lineNo, string itemCode, string itemName, string morStatus, double plannedQty, DateTime requiredDate, int salesOrderLineNumber, bool isViaMrp)
        {
            RowNo = rowNo;
            DocEntry = docEntry;
            DocNum = docNum;
            LineNo = lineNo;
            ItemCode = itemCode;
            ItemName = itemName;
            MORStatus = morStatus;
            MORPlannedQuantity = plannedQty;
            MORRequiredDate = requiredDate;
            SalesOrderLineNumber = salesOrderLineNumber;
            // The bool is turned into translated "Yes" or "No" only once, here, so the text stays
            // in the language that was active at construction.
            IsViaMRP = isViaMrp? Translation.GetTranslatedMessage("Yes"): Translation.GetTranslatedMessage("No");
        }

    }
}
