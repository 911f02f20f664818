// The adjustment of one document line a manufacturing order posted (the order screen's documents table, right click
// "DORBEFEN_InvAdj": ManufacturingOrderContextMenuEventHandler .2 asks for the series, .27 runs this action). The line
// is reversed by the opposite document, as the order menu's pieces of the first version did (.16, .17: a goods issue
// line (60) by a goods receipt (59), a goods receipt line by a goods issue): the same item, quantity, warehouse, batches
// and serials, in the series, dates and memos chosen in the series dialog (AdjustDocumentDetails), each line based
// (U_BaseType, U_BaseEntry, U_BaseLine) on the line it adjusts, where 001's upgrade that dropped the order's documents
// table puts an adjustment's link. The order's line the adjusted line was booked on (the issue line's U_ItemType,
// U_LineNum) loses the quantity from its actual quantity. The result is the new document's DocEntry.

using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment.HelpStructures;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.API.Actions.CreateAdjustment
{
    using Documents = SAPbobsCOM.Documents;

    [UDOAction(ActionType.CreateAdjustment, ActionType.pfCreateAdjustment)]
    public class CreateAdjustment : ICreateAdjustment
    {
        private readonly string token;

        public CreateAdjustment(string token)
        {
            this.token = token ?? string.Empty;
        }

        public IMaintenanceOrder MaintenanceOrder { get; set; }
        public IManufacturingOrder ManufacturingOrder { get; set; }
        public string ItemCode { get; set; }
        public int OperEntry { get; set; }
        public int OperLine { get; set; }
        public AdjustmentEnums.AdjustmentType AdjustmentType { get; set; }

        public bool DoAction(out object newDocEntry)
        {
            newDocEntry = null;
            // The maintenance order's adjustment is asked for after its series question, which refuses
            // (SystemQueries.GetFifoLayersForCorrectionMaintenanceOrder): its documents are not reversed here.
            if (ManufacturingOrder == null)
                throw new NotSupportedException("The adjustment of a maintenance order's documents is not written: its FIFO cost layers are in no file.");
            // A receipt (59) line is reversed by an issue; an issue (60) line by a receipt.
            bool receipt = AdjustmentType == AdjustmentEnums.AdjustmentType.AdjustmentLess || AdjustmentType == AdjustmentEnums.AdjustmentType.RIssueForProduction;
            string operType = receipt ? "59" : "60", reverseType = receipt ? "60" : "59";
            Company company = ConnectionHolder.GetCompany(token);
            var original = (Documents)company.GetBusinessObject(receipt ? BoObjectTypes.oInventoryGenEntry : BoObjectTypes.oInventoryGenExit);
            if (!original.GetByKey(OperEntry))
                return false;
            bool found = false;
            for (int i = 0; i < original.Lines.Count && !found; i++)
            {
                original.Lines.SetCurrentLine(i);
                found = original.Lines.LineNum == OperLine;
            }
            if (!found)
                return false;
            Document_Lines from = original.Lines;
            int series;
            AdjustDocumentDetails.seriesForDocuments.TryGetValue(reverseType, out series);
            DateTime docDate = AdjustDocumentDetails.documentsDate.Year > 1900 ? AdjustDocumentDetails.documentsDate : DateTime.Today;
            Documents reverse = PickDocumentPosting.NewDocument(token, receipt ? BoObjectTypes.oInventoryGenExit : BoObjectTypes.oInventoryGenEntry, series, docDate,
                AdjustDocumentDetails.TaxDate.Year > 1900 ? AdjustDocumentDetails.TaxDate : docDate, AdjustDocumentDetails.DocMemo, AdjustDocumentDetails.JrnlMemo);
            Document_Lines line = PickDocumentPosting.AddLine(reverse, from.ItemCode, from.Quantity, from.WarehouseCode, from.AccountCode, from.ProjectCode,
                new[] { from.CostingCode, from.CostingCode2, from.CostingCode3, from.CostingCode4, from.CostingCode5 }, operType, OperEntry, OperLine);
            for (int i = 0; i < from.BatchNumbers.Count; i++)
            {
                from.BatchNumbers.SetCurrentLine(i);
                if (!string.IsNullOrEmpty(from.BatchNumbers.BatchNumber))
                    PickDocumentPosting.AddBatch(line, from.BatchNumbers.BatchNumber, from.BatchNumbers.Quantity);
            }
            for (int i = 0; i < from.SerialNumbers.Count; i++)
            {
                from.SerialNumbers.SetCurrentLine(i);
                if (from.SerialNumbers.SystemSerialNumber > 0 || !string.IsNullOrEmpty(from.SerialNumbers.InternalSerialNumber))
                    PickDocumentPosting.AddSerial(line, from.SerialNumbers.SystemSerialNumber, from.SerialNumbers.InternalSerialNumber, from.SerialNumbers.ManufacturerSerialNumber, from.SerialNumbers.BatchID);
            }
            if (reverse.Add() != 0)
                throw new InvalidOperationException(company.GetLastErrorDescription());
            newDocEntry = Convert.ToInt32(company.GetNewObjectKey());
            if (!receipt)
                BookOnOrder(from.Quantity);
            return true;
        }

        /// <summary>
        /// The issue line's order line (U_ItemType: HR the order, IT an item, CP a co-product, SC scrap, by U_LineNum) loses the
        /// quantity reversed. A judgement: 001 gives a goods receipt line no order fields, so a reversed receipt books nothing.
        /// </summary>
        private void BookOnOrder(double quantity)
        {
            string itemType;
            int lineNum;
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"U_ItemType\", \"U_LineNum\" FROM \"IGE1\" WHERE \"DocEntry\" = @p0 AND \"LineNum\" = @p1", OperEntry, OperLine);
                if (rs.EoF)
                    return;
                itemType = Convert.ToString(rs.Fields.Item("U_ItemType").Value);
                lineNum = Convert.ToInt32(rs.Fields.Item("U_LineNum").Value ?? 0);
            }
            switch (itemType)
            {
                case "HR": PickDocumentPosting.AddActualQuantity(token, "DORBEFEN_OMOR", null, ManufacturingOrder.DocEntry, 0, -quantity); break;
                case "IT": PickDocumentPosting.AddActualQuantity(token, "DORBEFEN_MOR3", "U_LineNum", ManufacturingOrder.DocEntry, lineNum, -quantity); break;
                case "CP": PickDocumentPosting.AddActualQuantity(token, "DORBEFEN_MOR1", "U_LineNum", ManufacturingOrder.DocEntry, lineNum, -quantity); break;
                case "SC": PickDocumentPosting.AddActualQuantity(token, "DORBEFEN_MOR4", "U_LineNum", ManufacturingOrder.DocEntry, lineNum, -quantity); break;
            }
        }
    }
}
