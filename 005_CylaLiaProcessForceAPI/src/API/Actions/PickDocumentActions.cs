// Written from their caller, the pick documents' data window (PickOrderMessangerEventHandler), which fills
// one of these actions from the window's fields when its OK is pressed and runs it: the goods issue of a pick
// order's picked lines for production or maintenance, the goods receipt of a pick receipt's lines with its
// backflush entries and exits, the delivery of a pick order's lines. The classes below this file's
// contracts implement them.

using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnProductionIssue
{
    public interface ICreateGoodsIssueFromPickOrderBasedOnProductionIssue
    {
        int PickOrderID { get; set; }
        string JurnalMemo { get; set; }
        string DocumentMemo { get; set; }
        int JurnalEntrySeries { get; set; }
        int GeExitSeries { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        bool DoAction(out object result);
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue
{
    public interface ICreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue
    {
        int PickOrderID { get; set; }
        string JurnalMemo { get; set; }
        string DocumentMemo { get; set; }
        int JurnalEntrySeries { get; set; }
        int GeExitSeries { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        bool DoAction(out object result);
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt
{
    public interface ICreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt
    {
        int PickReceiptID { get; set; }
        string JurnalMemo { get; set; }
        string DocumentMemo { get; set; }
        int JurnalEntrySeries { get; set; }
        int GenEntrySeries { get; set; }
        int BackFlushEntrySeries { get; set; }
        int BackFlushExitSeries { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        bool DoAction(out object result);
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateDeliveryFromPickOrder
{
    public interface ICreateDeliveryFromPickOrder
    {
        int PickOrderID { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        string DocumentMemo { get; set; }
        int DocumentSeries { get; set; }
        /// <summary>The result is a Dictionary&lt;string, ResultData&gt;: per delivery made, whether it was added and why not.</summary>
        bool DoAction(out object result);
    }

    public class ResultData
    {
        public bool WasDocumentAdded { get; set; }
        public string FailureReason { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Actions
{
    /// <summary>A document cannot be posted directly: the company's approval procedures apply to it.</summary>
    public class AprovalProceduresEnabledException : Exception
    {
        public AprovalProceduresEnabledException(string message) : base(message) { }
    }

    /// <summary>The company uses settlement accounts, but their settings are not complete.</summary>
    public class SettlementAccountEnabledButNotFullyConfiguredException : Exception
    {
        public SettlementAccountEnabledButNotFullyConfiguredException(string message) : base(message) { }
    }
}

// The actions the pick documents' data window (PickOrderMessangerEventHandler) asks the factory for when its OK is
// pressed: the contracts are at the top of this file. Each posts the picked, not yet posted
// quantities of a pick order's or pick receipt's lines as client documents (goods issue, goods receipt, delivery),
// with the batches and serials of their picked lines, and books what was posted on the pick document and on the
// order each line is based on. Judgements (no file says more): a line's quantity to post is its picked quantity
// (U_PickedQty: the picked lines not issued or receipted, as the pick screens count it); posting adds it to the
// line's issued or receipted quantity, clears it and marks its picked lines issued (receipted); the order line's
// actual quantity (U_ActualQty) grows by it. The journal entry series has nowhere to go on a document: the client
// numbers the document's journal entry itself.
namespace CylaLia.ProcessForce.API.Actions
{
    // The client's document (the API's own namespace Documents would hide it).
    using Documents = SAPbobsCOM.Documents;

    /// <summary>What the pick documents' actions share: a document's header and lines, and its posting.</summary>
    internal static class PickDocumentPosting
    {
        internal static Documents NewDocument(string token, BoObjectTypes type, int series, DateTime docDate, DateTime taxDate, string memo, string journalMemo)
        {
            var document = (Documents)ConnectionHolder.GetCompany(token).GetBusinessObject(type);
            if (series > 0)
                document.Series = series;
            document.DocDate = docDate;
            document.TaxDate = taxDate;
            document.Comments = memo ?? string.Empty;
            if (!string.IsNullOrEmpty(journalMemo))
                document.JournalMemo = journalMemo;
            return document;
        }

        /// <summary>
        /// A new line (the first one is there already), based on the document line given (user fields U_Base...: 001's
        /// pick document or adjusted line); a goods issue line of a manufacturing order's line (itemType) names it (U_DocEntry, U_ItemType, U_LineNum).
        /// </summary>
        internal static Document_Lines AddLine(Documents document, string itemCode, double quantity, string whsCode, string accCode, string project, string[] ocrCodes, string baseType, int baseEntry, int baseLine,
            string itemType = null, int orderEntry = 0, int orderLine = 0)
        {
            Document_Lines line = document.Lines;
            if (!string.IsNullOrEmpty(line.ItemCode))
                line.Add();
            line.ItemCode = itemCode;
            line.Quantity = quantity;
            line.WarehouseCode = whsCode;
            if (!string.IsNullOrEmpty(accCode))
                line.AccountCode = accCode;
            if (!string.IsNullOrEmpty(project))
                line.ProjectCode = project;
            Action<string>[] costing = { c => line.CostingCode = c, c => line.CostingCode2 = c, c => line.CostingCode3 = c, c => line.CostingCode4 = c, c => line.CostingCode5 = c };
            for (int i = 0; i < ocrCodes.Length; i++)
                if (!string.IsNullOrEmpty(ocrCodes[i]))
                    costing[i](ocrCodes[i]);
            if (baseType != null)
            {
                line.UserFields.Fields.Item("U_BaseType").Value = baseType;
                line.UserFields.Fields.Item("U_BaseEntry").Value = baseEntry;
                line.UserFields.Fields.Item("U_BaseLine").Value = baseLine;
            }
            if (itemType != null)
            {
                line.UserFields.Fields.Item("U_DocEntry").Value = Convert.ToString(orderEntry);
                line.UserFields.Fields.Item("U_ItemType").Value = itemType;
                line.UserFields.Fields.Item("U_LineNum").Value = orderLine;
            }
            return line;
        }

        internal static void AddBatch(Document_Lines line, string batch, double quantity)
        {
            line.BatchNumbers.BatchNumber = batch;
            line.BatchNumbers.Quantity = quantity;
            line.BatchNumbers.Add();
        }

        internal static void AddSerial(Document_Lines line, int systemNumber, string number, string manufacturerNumber, string lot)
        {
            line.SerialNumbers.SystemSerialNumber = systemNumber;
            line.SerialNumbers.InternalSerialNumber = number ?? string.Empty;
            line.SerialNumbers.ManufacturerSerialNumber = manufacturerNumber ?? string.Empty;
            line.SerialNumbers.BatchID = lot ?? string.Empty;
            line.SerialNumbers.Quantity = 1;
            line.SerialNumbers.Add();
        }

        /// <summary>
        /// Adds the documents that have lines and, in the same transaction, saves the pick document after
        /// booked has marked its lines posted; gives the documents' DocEntries (0 for one without lines).
        /// </summary>
        internal static int[] Post(string token, IUDOBean pickDocument, Action booked, params Documents[] documents)
        {
            Company company = ConnectionHolder.GetCompany(token);
            var entries = new int[documents.Length];
            ConnectionHolder.StartTransaction(token);
            try
            {
                for (int i = 0; i < documents.Length; i++)
                {
                    if (string.IsNullOrEmpty(documents[i].Lines.ItemCode))
                        continue;
                    if (documents[i].Add() != 0)
                        throw new InvalidOperationException(company.GetLastErrorDescription());
                    entries[i] = Convert.ToInt32(company.GetNewObjectKey());
                }
                booked();
                if (pickDocument.Update() != 0)
                    throw new InvalidOperationException(pickDocument.ErrorDescription);
                ConnectionHolder.EndTransaction(token);
            }
            catch
            {
                ConnectionHolder.EndTransaction(token, BoWfTransOpt.wf_RollBack);
                throw;
            }
            return entries;
        }

        /// <summary>Adds the quantity to the actual quantity of the order's line (by keyColumn; the header when null).</summary>
        internal static void AddActualQuantity(string token, string table, string keyColumn, int docEntry, int line, double quantity)
        {
            using (var rs = new CTRecordset(token))
                rs.DoQuery("UPDATE \"@" + table + "\" SET \"U_ActualQty\" = COALESCE(\"U_ActualQty\", 0) + @p0 WHERE \"DocEntry\" = @p1"
                    + (keyColumn == null ? string.Empty : " AND \"" + keyColumn + "\" = @p2"), quantity, docEntry, line);
        }

        /// <summary>
        /// The pick order's lines given (their picked quantities, picked batches and serials) as lines of the document,
        /// based (withBase: the user fields U_Base...) on the pick order's line, a manufacturing order's item naming its line;
        /// else on their sales order line (base type 17).
        /// </summary>
        internal static Dictionary<IPickOrderRequiredItems, double> AddLines(IPickOrder order, IEnumerable<IPickOrderRequiredItems> lines, Documents document, bool withBase)
        {
            var posted = new Dictionary<IPickOrderRequiredItems, double>();
            foreach (IPickOrderRequiredItems line in lines)
            {
                Document_Lines documentLine = AddLine(document, line.U_ItemCode, line.U_PickedQty, line.U_SrcWhsCode, line.U_AccCode, line.U_Project,
                    new[] { line.U_OcrCode, line.U_OcrCode2, line.U_OcrCode3, line.U_OcrCode4, line.U_OcrCode5 }, withBase ? "DORBEFEN_PickOrder" : null, order.DocEntry, line.U_LineNum,
                    withBase && line.U_BaseType == "999000001" ? "IT" : null, line.U_BaseEntry, line.U_BaseLineNo);
                if (!withBase && line.U_BaseType == "17")
                {
                    documentLine.BaseType = 17;
                    documentLine.BaseEntry = line.U_BaseEntry;
                    documentLine.BaseLine = line.U_BaseLineNo;
                }
                foreach (IPickOrderPickedItems picked in Picked(order, line))
                {
                    if (!string.IsNullOrEmpty(picked.U_BnDistNumber))
                        AddBatch(documentLine, picked.U_BnDistNumber, picked.U_Quantity);
                    else if (picked.U_SnSysNumber > 0 || !string.IsNullOrEmpty(picked.U_SnDistNumber))
                        AddSerial(documentLine, picked.U_SnSysNumber, picked.U_SnDistNumber, picked.U_SnMnfNumber, picked.U_SnLotNumber);
                }
                posted[line] = line.U_PickedQty;
            }
            return posted;
        }

        /// <summary>The posted lines' quantities become issued, their picked lines issued.</summary>
        internal static void MarkIssued(IPickOrder order, Dictionary<IPickOrderRequiredItems, double> posted)
        {
            foreach (var line in posted)
            {
                foreach (IPickOrderPickedItems picked in Picked(order, line.Key))
                    picked.U_Issued = "Y";
                line.Key.U_IssuedQty += line.Value;
                line.Key.U_PickedQty = 0;
            }
        }

        private static List<IPickOrderPickedItems> Picked(IPickOrder order, IPickOrderRequiredItems line)
        {
            return order.PickedItems.Where(p => p.U_ReqItmLn == line.U_LineNum && p.U_Issued != "Y" && !string.IsNullOrEmpty(p.U_ItemCode)).ToList();
        }

        internal static IPickOrder LoadPickOrder(string token, int docEntry)
        {
            var order = (IPickOrder)UdoFactoryClass.CreateDocument(token, ObjectTypes.PickOrder);
            if (order.GetByKey(docEntry) != 0)
                throw new InvalidOperationException(order.ErrorDescription);
            return order;
        }
    }

    /// <summary>
    /// A goods issue (60) of the pick order's lines based on orders of one type: each line with a picked quantity,
    /// from its source warehouse, based (U_BaseType, U_BaseEntry, U_BaseLine) on the pick order's line.
    /// </summary>
    public abstract class PickOrderGoodsIssue
    {
        protected readonly string token;

        protected PickOrderGoodsIssue(string token)
        {
            this.token = token ?? string.Empty;
        }

        public int PickOrderID { get; set; }
        public string JurnalMemo { get; set; }
        public string DocumentMemo { get; set; }
        public int JurnalEntrySeries { get; set; }
        public int GeExitSeries { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime TaxDate { get; set; }

        /// <summary>The base type of the lines issued (the orders').</summary>
        protected abstract string BaseType { get; }

        /// <summary>Books the quantity issued on the order's line the pick order's line is based on.</summary>
        protected abstract void BookOnOrder(IPickOrderRequiredItems line, double quantity);

        /// <summary>Issues the lines; the result is the goods issue's DocEntry. False when no line has a picked quantity.</summary>
        public bool DoAction(out object result)
        {
            result = null;
            IPickOrder order = PickDocumentPosting.LoadPickOrder(token, PickOrderID);
            List<IPickOrderRequiredItems> lines = order.RequiredItems.Where(p => p.U_BaseType == BaseType && p.U_PickedQty > 0).ToList();
            if (lines.Count == 0)
                return false;
            Documents issue = PickDocumentPosting.NewDocument(token, BoObjectTypes.oInventoryGenExit, GeExitSeries, DocDate, TaxDate, DocumentMemo, JurnalMemo);
            var posted = PickDocumentPosting.AddLines(order, lines, issue, true);
            result = PickDocumentPosting.Post(token, order, () =>
            {
                PickDocumentPosting.MarkIssued(order, posted);
                foreach (var line in posted)
                    BookOnOrder(line.Key, line.Value);
            }, issue)[0];
            return true;
        }
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnProductionIssue
{
    /// <summary>The issue for production: the manufacturing orders' item lines (@DORBEFEN_MOR3 by U_LineNum) get it as actual quantity.</summary>
    [UDOAction(ActionType.CreateGoodsIssueFromPickOrderBasedOnProductionIssue, ActionType.atCreateGoodsIssueFromPickOrderBasedOnProductionIssue)]
    public class CreateGoodsIssueFromPickOrderBasedOnProductionIssue : PickOrderGoodsIssue, ICreateGoodsIssueFromPickOrderBasedOnProductionIssue
    {
        public CreateGoodsIssueFromPickOrderBasedOnProductionIssue(string token) : base(token)
        {
        }

        protected override string BaseType
        {
            get { return "999000001"; }
        }

        protected override void BookOnOrder(IPickOrderRequiredItems line, double quantity)
        {
            PickDocumentPosting.AddActualQuantity(token, "DORBEFEN_MOR3", "U_LineNum", line.U_BaseEntry, line.U_BaseLineNo, quantity);
        }
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue
{
    /// <summary>
    /// The issue for maintenance: the maintenance orders' material lines (@DORBEFEN_MTR3) get it as actual quantity.
    /// A judgement: the line's base line is the material line's LineId (the table has no line number of its own).
    /// </summary>
    [UDOAction(ActionType.CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue, ActionType.atCreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue)]
    public class CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue : PickOrderGoodsIssue, ICreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue
    {
        public CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue(string token) : base(token)
        {
        }

        protected override string BaseType
        {
            get { return "999000004"; }
        }

        protected override void BookOnOrder(IPickOrderRequiredItems line, double quantity)
        {
            PickDocumentPosting.AddActualQuantity(token, "DORBEFEN_MTR3", "LineId", line.U_BaseEntry, line.U_BaseLineNo, quantity);
        }
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateDeliveryFromPickOrder
{
    using Documents = SAPbobsCOM.Documents;

    /// <summary>
    /// One delivery (15) per business partner (U_BPCode) of the pick order's delivery lines (document type 15) with a
    /// picked quantity, from their source warehouses; a line based on a sales order (base type 17) is based on its
    /// line (BaseType, BaseEntry, BaseLine: U_BaseLineNo). The result is keyed by the business partner.
    /// </summary>
    [UDOAction(ActionType.CreateDeliveryFromPickOrder, ActionType.atCreateDeliveryFromPickOrder)]
    public class CreateDeliveryFromPickOrder : ICreateDeliveryFromPickOrder
    {
        private readonly string token;

        public CreateDeliveryFromPickOrder(string token)
        {
            this.token = token ?? string.Empty;
        }

        public int PickOrderID { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime TaxDate { get; set; }
        public string DocumentMemo { get; set; }
        public int DocumentSeries { get; set; }

        public bool DoAction(out object result)
        {
            var results = new Dictionary<string, ResultData>();
            result = results;
            IPickOrder order = PickDocumentPosting.LoadPickOrder(token, PickOrderID);
            foreach (var partner in order.RequiredItems.Where(p => p.U_DocType == "15" && p.U_PickedQty > 0).GroupBy(p => p.U_BPCode ?? string.Empty))
            {
                try
                {
                    Documents delivery = PickDocumentPosting.NewDocument(token, BoObjectTypes.oDeliveryNotes, DocumentSeries, DocDate, TaxDate, DocumentMemo, null);
                    delivery.CardCode = partner.Key;
                    var posted = PickDocumentPosting.AddLines(order, partner, delivery, false);
                    PickDocumentPosting.Post(token, order, () => PickDocumentPosting.MarkIssued(order, posted), delivery);
                    results[partner.Key] = new ResultData { WasDocumentAdded = true };
                }
                catch (Exception e)
                {
                    results[partner.Key] = new ResultData { FailureReason = e.Message };
                }
            }
            return results.Count > 0 && results.Values.All(p => p.WasDocumentAdded);
        }
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt
{
    using Documents = SAPbobsCOM.Documents;

    /// <summary>
    /// The goods receipt (59) of the pick receipt's lines with a picked quantity, into their destination warehouses
    /// at their price, with their picked batches (and the batches' attributes) and serials, based on their
    /// manufacturing order: the product (reference HR) on the order's header, co-products (CP) and scrap (SC) on
    /// their lines (@DORBEFEN_MOR1, @DORBEFEN_MOR4 by U_LineNum), whose actual quantities grow by it. The order's
    /// backflushed lines (issue type B) follow the product receipted, by their planned quantity per the order's
    /// quantity: its items (@DORBEFEN_MOR3) in a goods issue (BackFlushExitSeries), its co-products and scrap in a
    /// goods receipt (BackFlushEntrySeries), all in one transaction. The result is the goods receipt's DocEntry.
    /// </summary>
    [UDOAction(ActionType.CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt, ActionType.atCreateGoodReceiptFromPickReceiptBasedOnProductionReceipt)]
    public class CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt : ICreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt
    {
        private static readonly Dictionary<string, string> OrderTables = new Dictionary<string, string> { { "HR", "DORBEFEN_OMOR" }, { "CP", "DORBEFEN_MOR1" }, { "SC", "DORBEFEN_MOR4" } };
        private readonly string token;

        public CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt(string token)
        {
            this.token = token ?? string.Empty;
        }

        public int PickReceiptID { get; set; }
        public string JurnalMemo { get; set; }
        public string DocumentMemo { get; set; }
        public int JurnalEntrySeries { get; set; }
        public int GenEntrySeries { get; set; }
        public int BackFlushEntrySeries { get; set; }
        public int BackFlushExitSeries { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime TaxDate { get; set; }

        public bool DoAction(out object result)
        {
            result = null;
            var pickReceipt = (IPickReceipt)UdoFactoryClass.CreateDocument(token, ObjectTypes.PickReceipt);
            if (pickReceipt.GetByKey(PickReceiptID) != 0)
                throw new InvalidOperationException(pickReceipt.ErrorDescription);
            List<IPickReceiptRequiredItems> lines = pickReceipt.RequiredItems.Where(p => p.U_PickedQty > 0).ToList();
            if (lines.Count == 0)
                return false;
            Documents receipt = PickDocumentPosting.NewDocument(token, BoObjectTypes.oInventoryGenEntry, GenEntrySeries, DocDate, TaxDate, DocumentMemo, JurnalMemo);
            Documents exit = PickDocumentPosting.NewDocument(token, BoObjectTypes.oInventoryGenExit, BackFlushExitSeries, DocDate, TaxDate, DocumentMemo, JurnalMemo);
            Documents entry = PickDocumentPosting.NewDocument(token, BoObjectTypes.oInventoryGenEntry, BackFlushEntrySeries, DocDate, TaxDate, DocumentMemo, JurnalMemo);
            var booked = new List<Tuple<string, string, int, int, double>>();
            foreach (IPickReceiptRequiredItems line in lines)
            {
                Document_Lines documentLine = PickDocumentPosting.AddLine(receipt, line.U_ItemCode, line.U_PickedQty, line.U_DstWhsCode, line.U_AccCode, line.U_Project,
                    new[] { line.U_OcrCode, line.U_OcrCode2, line.U_OcrCode3, line.U_OcrCode4, line.U_OcrCode5 }, "DORBEFEN_PickReceipt", pickReceipt.DocEntry, line.U_LineNum);
                if (line.U_Price > 0)
                    documentLine.UnitPrice = line.U_Price;
                foreach (IPickReceiptPickedItems picked in Picked(pickReceipt, line))
                {
                    if (!string.IsNullOrEmpty(picked.U_BnDistNumber))
                    {
                        documentLine.BatchNumbers.ManufacturerSerialNumber = picked.U_BnMnfSerial ?? string.Empty;
                        documentLine.BatchNumbers.InternalSerialNumber = picked.U_BnLotNumber ?? string.Empty;
                        documentLine.BatchNumbers.Notes = picked.U_BnNotes ?? string.Empty;
                        documentLine.BatchNumbers.Location = picked.U_Location ?? string.Empty;
                        if (picked.U_BnExpDate.Year > 1900)
                            documentLine.BatchNumbers.ExpiryDate = picked.U_BnExpDate;
                        if (picked.U_BnMnfDate.Year > 1900)
                            documentLine.BatchNumbers.ManufacturingDate = picked.U_BnMnfDate;
                        if (picked.U_BnInDate.Year > 1900)
                            documentLine.BatchNumbers.AddmisionDate = picked.U_BnInDate;
                        PickDocumentPosting.AddBatch(documentLine, picked.U_BnDistNumber, picked.U_Quantity);
                    }
                    else if (!string.IsNullOrEmpty(picked.U_SnDistNumber))
                    {
                        PickDocumentPosting.AddSerial(documentLine, 0, picked.U_SnDistNumber, picked.U_SnMnfNumber, picked.U_SnLotNumber);
                    }
                }
                string table;
                if (line.U_BaseType != "999000001" || !OrderTables.TryGetValue(line.U_BaseRef ?? string.Empty, out table))
                    continue;
                booked.Add(Tuple.Create(table, line.U_BaseRef == "HR" ? null : "U_LineNum", line.U_BaseEntry, line.U_BaseLineNo, line.U_PickedQty));
                if (line.U_BaseRef == "HR")
                    Backflush(line.U_BaseEntry, line.U_PickedQty, exit, entry, booked, pickReceipt.DocEntry, line.U_LineNum);
            }
            result = PickDocumentPosting.Post(token, pickReceipt, () =>
            {
                foreach (IPickReceiptRequiredItems line in lines)
                {
                    foreach (IPickReceiptPickedItems picked in Picked(pickReceipt, line))
                        picked.U_Receipted = "Y";
                    line.U_ReceiptedQty += line.U_PickedQty;
                    line.U_PickedQty = 0;
                }
                foreach (var line in booked)
                    PickDocumentPosting.AddActualQuantity(token, line.Item1, line.Item2, line.Item3, line.Item4, line.Item5);
            }, receipt, exit, entry)[0];
            return true;
        }

        /// <summary>
        /// The order's backflushed items as lines of the exit (naming their order lines), its backflushed co-products and scrap
        /// of the entry; all based on the pick receipt's line of the product (a judgement).
        /// </summary>
        private void Backflush(int docEntry, double receipted, Documents exit, Documents entry, List<Tuple<string, string, int, int, double>> booked, int pickEntry, int pickLine)
        {
            double orderQuantity;
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"U_Quantity\" FROM \"@DORBEFEN_OMOR\" WHERE \"DocEntry\" = @p0", docEntry);
                orderQuantity = rs.EoF ? 0 : Convert.ToDouble(rs.Fields.Item(0).Value);
            }
            if (orderQuantity <= 0)
                return;
            foreach (string table in new[] { "DORBEFEN_MOR3", "DORBEFEN_MOR1", "DORBEFEN_MOR4" })
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT \"U_LineNum\", \"U_ItemCode\", \"U_WhsCode\", \"U_PlannedQty\", \"U_OcrCode\", \"U_OcrCode2\", \"U_OcrCode3\", \"U_OcrCode4\", \"U_OcrCode5\", \"U_Project\" FROM \"@"
                        + table + "\" WHERE \"DocEntry\" = @p0 AND \"U_IssueType\" = 'B' ORDER BY \"U_LineNum\"", docEntry);
                    for (; !rs.EoF; rs.MoveNext())
                    {
                        int lineNum = Convert.ToInt32(rs.Fields.Item("U_LineNum").Value);
                        double quantity = Convert.ToDouble(rs.Fields.Item("U_PlannedQty").Value) * receipted / orderQuantity;
                        if (quantity <= 0)
                            continue;
                        PickDocumentPosting.AddLine(table == "DORBEFEN_MOR3" ? exit : entry, Convert.ToString(rs.Fields.Item("U_ItemCode").Value), quantity,
                            Convert.ToString(rs.Fields.Item("U_WhsCode").Value), null, Convert.ToString(rs.Fields.Item("U_Project").Value),
                            new[] { "U_OcrCode", "U_OcrCode2", "U_OcrCode3", "U_OcrCode4", "U_OcrCode5" }.Select(c => (string)Convert.ToString(rs.Fields.Item(c).Value)).ToArray(),
                            "DORBEFEN_PickReceipt", pickEntry, pickLine, table == "DORBEFEN_MOR3" ? "IT" : null, docEntry, lineNum);
                        booked.Add(Tuple.Create(table, "U_LineNum", docEntry, lineNum, quantity));
                    }
                }
            }
        }

        private static List<IPickReceiptPickedItems> Picked(IPickReceipt pickReceipt, IPickReceiptRequiredItems line)
        {
            return pickReceipt.PickedItems.Where(p => p.U_ReqItmLn == line.U_LineNum && p.U_Receipted != "Y" && !string.IsNullOrEmpty(p.U_ItemCode)).ToList();
        }
    }
}
