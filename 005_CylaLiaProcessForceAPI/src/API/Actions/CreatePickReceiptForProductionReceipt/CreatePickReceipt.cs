using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;

namespace CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt
{
    /// <summary>
    /// Copies manufacturing orders' outputs into a pick receipt (the pick receipt screen's Copy From): by
    /// ReceiptType the order's product (reference HR; for MaterialIssueOrAdjustmentHasNoBasesInPickReceipt
    /// only when no pick receipt line bases on it yet), its co-products (CP, @DORBEFEN_MOR1) and its scrap
    /// (SC, @DORBEFEN_MOR4). Each becomes a goods receipt line (document type 59) based on the order
    /// (base type 999000001): item, revision, the order's warehouse as the destination, distribution rules
    /// and project, and its open quantity (planned less actual) as the planned quantity; nothing open,
    /// no line. The receipt's lines are kept and its trailing empty line is filled first.
    /// </summary>
    // A judgement: the receipt lines mirror the pick order's copy from orders (document type 60 there, the
    // goods issue; 59, the goods receipt, here); a product line's base line is 0 (the order's header).
    [UDOAction(ActionType.CreatePickReceipt, ActionType.CreatePickReceiptForProductionReceipt, ActionType.CreateReceiptDocument)]
    public partial class CreatePickReceipt : ICreatePickReceiptForProductionReceiptInternal, ICreatePickReceiptForProductionReceipt
    {
        private readonly string token;
        private readonly List<int> orders = new List<int>();

        public CreatePickReceipt(string token)
        {
            this.token = token ?? string.Empty;
        }

        /// <summary>What the receipt is made of; unless told otherwise, the orders' products (the order screen's receipt from production).</summary>
        public PickOrderdReceiptType ReceiptType { get; set; } = PickOrderdReceiptType.MaterialIssueOrAdjustmentHasNoBasesInPickReceipt;

        public bool OmmitHeader { get; set; }

        public void AddManufacturingOrderDocEntry(int docEntry)
        {
            if (!orders.Contains(docEntry))
                orders.Add(docEntry);
        }

        public object DoAction(Dictionary<int, List<int>> UDOlines, Dictionary<int, List<int>> UDOlines2)
        {
            var receipt = (IPickReceipt)UdoFactoryClass.CreateDocument(token, ObjectTypes.PickReceipt);
            DoAction(ref receipt, UDOlines, UDOlines2);
            if (receipt.Add() != 0)
                throw new InvalidOperationException(receipt.ErrorDescription);
            return receipt.DocEntry;
        }

        public void DoAction(ref IPickReceipt udo)
        {
            DoAction(ref udo, null, null);
        }

        /// <summary>With line lists (per order), only the co-product lines of UDOlines and the scrap lines of UDOlines2, no product.</summary>
        public void DoAction(ref IPickReceipt udo, Dictionary<int, List<int>> UDOlines, Dictionary<int, List<int>> UDOlines2)
        {
            bool chosen = UDOlines != null || UDOlines2 != null;
            foreach (int docEntry in orders)
            {
                if (!chosen && (ReceiptType == PickOrderdReceiptType.All || ReceiptType == PickOrderdReceiptType.MaterialIssueOrAdjustmentHasNoBasesInPickReceipt))
                    AddProduct(udo, docEntry);
                if (chosen || ReceiptType == PickOrderdReceiptType.All || ReceiptType == PickOrderdReceiptType.MaterialIssueOrAdjustmentCoProduct)
                    AddLines(udo, docEntry, "DORBEFEN_MOR1", "CP", Lines(UDOlines, docEntry, chosen));
                if (chosen || ReceiptType == PickOrderdReceiptType.All || ReceiptType == PickOrderdReceiptType.MaterialIssueOrAdjustmentScrap)
                    AddLines(udo, docEntry, "DORBEFEN_MOR4", "SC", Lines(UDOlines2, docEntry, chosen));
            }
        }

        private static List<int> Lines(Dictionary<int, List<int>> lines, int docEntry, bool chosen)
        {
            List<int> result;
            if (!chosen)
                return null;
            return lines != null && lines.TryGetValue(docEntry, out result) ? result : new List<int>();
        }

        private void AddProduct(IPickReceipt udo, int docEntry)
        {
            if (ReceiptType == PickOrderdReceiptType.MaterialIssueOrAdjustmentHasNoBasesInPickReceipt)
            {
                var based = new QueryManager { CommandText = "SELECT 1 FROM \"@DORBEFEN_PRE1\" WHERE \"U_BaseEntry\" = @DocEntry AND \"U_BaseRef\" = 'HR' AND \"U_BaseType\" = '999000001'" };
                based.AddParameter("DocEntry", docEntry);
                using (CTRecordset rs = based.Execute(token))
                    if (rs.RecordCount > 0)
                        return;
            }
            var query = new QueryManager
            {
                CommandText = "SELECT 0 AS \"U_LineNum\", T0.\"U_ItemCode\", T0.\"U_Revision\", T0.\"U_Warehouse\" AS \"U_WhsCode\", T0.\"U_Quantity\" AS \"U_PlannedQty\", T0.\"U_ActualQty\", " +
                              "T0.\"U_OcrCode\", T0.\"U_OcrCode2\", T0.\"U_OcrCode3\", T0.\"U_OcrCode4\", T0.\"U_OcrCode5\", T0.\"U_Project\" " +
                              "FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"DocEntry\" = @DocEntry"
            };
            query.AddParameter("DocEntry", docEntry);
            Add(udo, docEntry, "HR", query, null);
        }

        private void AddLines(IPickReceipt udo, int docEntry, string table, string baseRef, List<int> lines)
        {
            var query = new QueryManager
            {
                CommandText = "SELECT T0.\"U_LineNum\", T0.\"U_ItemCode\", T0.\"U_Revision\", T0.\"U_WhsCode\", T0.\"U_PlannedQty\", T0.\"U_ActualQty\", " +
                              "T0.\"U_OcrCode\", T0.\"U_OcrCode2\", T0.\"U_OcrCode3\", T0.\"U_OcrCode4\", T0.\"U_OcrCode5\", T0.\"U_Project\" " +
                              "FROM \"@" + table + "\" T0 WHERE T0.\"DocEntry\" = @DocEntry ORDER BY T0.\"U_LineNum\""
            };
            query.AddParameter("DocEntry", docEntry);
            Add(udo, docEntry, baseRef, query, lines);
        }

        private void Add(IPickReceipt udo, int docEntry, string baseRef, QueryManager query, List<int> lines)
        {
            using (CTRecordset rs = query.Execute(token))
            {
                for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                {
                    int lineNum = Convert.ToInt32(rs.Fields.Item("U_LineNum").Value);
                    if (lines != null && !lines.Contains(lineNum))
                        continue;
                    double quantity = Convert.ToDouble(rs.Fields.Item("U_PlannedQty").Value) - Convert.ToDouble(rs.Fields.Item("U_ActualQty").Value);
                    string itemCode = Convert.ToString(rs.Fields.Item("U_ItemCode").Value);
                    if (quantity <= 0 || string.IsNullOrEmpty(itemCode))
                        continue;
                    IPickReceiptRequiredItems line = udo.RequiredItems;
                    if (line.Count > 0)
                    {
                        line.SetCurrentLine(line.Count - 1);
                        if (((PickReceiptRequiredItems)line).IsRowFilled())
                            line.Add();
                    }
                    else
                    {
                        line.Add();
                    }
                    line.U_DocType = "59";
                    line.U_BaseType = "999000001";
                    line.U_BaseRef = baseRef;
                    line.U_BaseEntry = docEntry;
                    line.U_BaseLineNo = lineNum;
                    line.U_ItemCode = itemCode;
                    line.U_RevisionCode = Convert.ToString(rs.Fields.Item("U_Revision").Value);
                    line.U_DstWhsCode = Convert.ToString(rs.Fields.Item("U_WhsCode").Value);
                    line.U_PlannedQty = quantity;
                    line.U_OcrCode = Convert.ToString(rs.Fields.Item("U_OcrCode").Value);
                    line.U_OcrCode2 = Convert.ToString(rs.Fields.Item("U_OcrCode2").Value);
                    line.U_OcrCode3 = Convert.ToString(rs.Fields.Item("U_OcrCode3").Value);
                    line.U_OcrCode4 = Convert.ToString(rs.Fields.Item("U_OcrCode4").Value);
                    line.U_OcrCode5 = Convert.ToString(rs.Fields.Item("U_OcrCode5").Value);
                    line.U_Project = Convert.ToString(rs.Fields.Item("U_Project").Value);
                }
            }
        }
    }
}
