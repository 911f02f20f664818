using CylaLia.Core.DI.Database;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    /// <summary>The queries of the quality control screens (tests, protocols, complaints).</summary>
    public partial class QualityControlBaseQueries
    {
        /// <summary>The reference codes (U_WordCode) a test property may take, in line order.</summary>
        public CTRecordset GetTestPropertyReferenceCodes(string token, string prpCode)
        {
            return Lines(token, "@DORBEFEN_TPR1", prpCode);
        }

        /// <summary>The reference codes (U_WordCode) an item property may take, in line order.</summary>
        public CTRecordset GetReferenceCodes(string token, string prpCode)
        {
            return Lines(token, "@DORBEFEN_IPR1", prpCode);
        }

        private static CTRecordset Lines(string token, string table, string code)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_WordCode\" FROM \"" + table + "\" WHERE \"Code\" = @p0 ORDER BY \"LineId\"", code);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to stock transfers, for the
        /// business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExistsStockTransfer(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_StockTrans\" = 'Y' " +
                "AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", '') = '' OR \"U_TrsPurGdsRcptPoBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }

        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to goods receipts, for the
        /// business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExistsGoodReceipt(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_TrsMnfGdsRcpt\" = 'Y' " +
                "AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", '') = '' OR \"U_TrsPurGdsRcptPoBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }

        /// <summary>
        /// The quality control tests (DocEntry) of the item made for the goods receipt (its DocEntry
        /// in U_MnfOrder, transaction type GR); no row when there is none.
        /// </summary>
        public CTRecordset QCTExistsGoodReceipt(string token, string itemCode, int docEntry)
        {
            return QCTestExistsForTransactionType(token, itemCode, docEntry, "GR", 0);
        }

        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to goods receipt POs, for the
        /// business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExists(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_TrsPurGdsRcptPo\" = 'Y' " +
                "AND (IFNULL(\"U_TrsPurGdsRcptPoBp\", '') = '' OR \"U_TrsPurGdsRcptPoBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }

        /// <summary>
        /// The quality control tests (DocEntry) of the item made for the goods receipt PO (its DocEntry
        /// in U_MnfOrder, transaction type PG); no row when there is none.
        /// </summary>
        public CTRecordset QCTExistsGoodReceiptPO(string token, string itemCode, int docEntry)
        {
            return QCTestExistsForTransactionType(token, itemCode, docEntry, "PG", 0);
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>The DocEntry of the newest NCMR transaction (0 when there is none).</summary>
        public int GetLastNcmrTransactionDocEntry(string token)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT IFNULL(MAX(\"DocEntry\"), 0) AS \"DocEntry\" FROM \"@DORBEFEN_ONTR\"");
                return System.Convert.ToInt32(rs.Fields.Item("DocEntry").Value);
            }
        }

        /// <summary>
        /// The code (NcmrInspectorTableCode) of the NCMR inspector record (DORBEFEN_OINN) of the
        /// NCMR transaction's creator; no row when it has none.
        /// </summary>
        public CTRecordset GetNcmrTransactionInspectorTableCode(string token, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT I.\"Code\" AS \"NcmrInspectorTableCode\" FROM \"@DORBEFEN_ONTR\" N " +
                "INNER JOIN \"@DORBEFEN_OINN\" I ON I.\"U_InsCode\" = N.\"U_NcmrCrtCode\" WHERE N.\"DocEntry\" = @p0", docEntry);
            return rs;
        }

        /// <summary>
        /// The DocEntry (ComplaintDocEntry) of the complaint raised for the quality control test
        /// that the NCMR transaction comes from (the complaint's U_QcTest); no row when there is none.
        /// </summary>
        public CTRecordset GetQualityControlComplaintDocEntry(string token, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT C.\"DocEntry\" AS \"ComplaintDocEntry\" FROM \"@DORBEFEN_ONTR\" N " +
                "INNER JOIN \"@DORBEFEN_OCPL\" C ON C.\"U_QcTest\" = N.\"U_QcTestNo\" WHERE N.\"DocEntry\" = @p0 ORDER BY C.\"DocEntry\"", docEntry);
            return rs;
        }

        /// <summary>
        /// The number ("Count") of the item's test protocols that apply to a transaction: its
        /// transaction column (a U_Trs... flag of the test protocol table, as the callers name it)
        /// is 'Y', its revision is none or the one given (any when none is given), its operation
        /// (U_TrsOprCode) likewise, and its business partner column is empty (any partner) or the partner
        /// given; for a pick receipt an empty partner counts only when the protocol does not say
        /// otherwise (U_TrsMnfPickRcptEmptyBpNot4All 'Y').
        /// </summary>
        public CTRecordset CountOfQualityControlTestProtocols(string token, string itemCode, string revisionCode, string operationCode, string transactionTypeField, string businessPartnerTypeField, string businessPartnerCode, bool isPickReceipt)
        {
            string transaction = Column(transactionTypeField);
            var qm = new QueryManager();
            qm.CommandText = "SELECT COUNT(*) AS \"Count\" FROM \"@DORBEFEN_OTCL\" T0 WHERE T0.\"U_ItemCode\" = @itemCode " +
                "AND T0." + transaction + " = 'Y' " +
                "AND (@revCode = '' OR IFNULL(T0.\"U_RevCode\", '') = '' OR T0.\"U_RevCode\" = @revCode) " +
                "AND (@oprCode = '' OR IFNULL(T0.\"U_TrsOprCode\", '') = '' OR T0.\"U_TrsOprCode\" = @oprCode) " +
                PartnerCondition(businessPartnerTypeField, "@bpCode", isPickReceipt);
            qm.AddParameter("itemCode", itemCode);
            qm.AddParameter("revCode", revisionCode ?? string.Empty);
            qm.AddParameter("oprCode", operationCode ?? string.Empty);
            qm.AddParameter("bpCode", businessPartnerCode ?? string.Empty);
            return qm.Execute(token);
        }

        // The partner condition on the test protocol's partner column named by the caller: empty (any
        // partner; for a pick receipt only when the protocol does not say otherwise) or the partner
        // given; none when the transaction has no partner column (stock transfer, retests).
        internal static string PartnerCondition(string businessPartnerTypeField, string bpCode, bool isPickReceipt)
        {
            if (string.IsNullOrEmpty(businessPartnerTypeField))
                return "";
            string partner = Column(businessPartnerTypeField);
            return "AND ((IFNULL(T0." + partner + ", '') = ''" + (isPickReceipt ? " AND IFNULL(T0.\"U_TrsMnfPickRcptEmptyBpNot4All\", 'N') <> 'Y'" : "") + ") " +
                "OR T0." + partner + " = " + bpCode + ")";
        }

        // A column of the test protocol table named by the caller, as a quoted name (letters,
        // digits and underscores only).
        internal static string Column(string name)
        {
            if (!Regex.IsMatch(name ?? string.Empty, "^[A-Za-z0-9_]+$"))
                throw new System.ArgumentException("Not a column name: " + name);
            return "\"" + name + "\"";
        }

        /// <summary>
        /// The serial numbers ("SysNumber") of the item that the document (its entry and client
        /// object type) moved, as the inventory transaction log records them (the complaint tools'
        /// serial number query).
        /// </summary>
        public CTRecordset GetComplaintMatchingSerialNo(string token, string itemCode, int docEntry, int docType)
        {
            return ItemDetails.ItemDetailsBaseQuerties.GetDocumentNumbers(token, "OSRN", "SysNumber", docType, itemCode, docEntry);
        }

        /// <summary>
        /// The batches ("DistNumber") of the item that the document (its entry and client object
        /// type) moved, as the inventory transaction log records them (the complaint tools' batch
        /// query).
        /// </summary>
        public CTRecordset GetComplaintMatchingBatchNo(string token, string itemCode, int docEntry, int docType)
        {
            return ItemDetails.ItemDetailsBaseQuerties.GetDocumentNumbers(token, "OBTN", "DistNumber", docType, itemCode, docEntry);
        }

        /// <summary>
        /// The serial numbers ("SysNumber") of the item picked on pick receipts for the
        /// manufacturing order: picked lines of the receipt lines based on the order (base type
        /// 999000001, the pick documents' mark of a manufacturing order line).
        /// </summary>
        public CTRecordset GetComplaintMatchingSerialNoForManufacturingOrder(string token, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT P2.\"U_SnSysNumber\" AS \"SysNumber\" " + PickedForOrder + " AND IFNULL(P2.\"U_SnSysNumber\", 0) <> 0 ORDER BY 1",
                itemCode, docEntry);
            return rs;
        }

        /// <summary>
        /// The batches ("DistNumber") of the item picked on pick receipts for the manufacturing
        /// order (as GetComplaintMatchingSerialNoForManufacturingOrder).
        /// </summary>
        public CTRecordset GetComplaintMatchingBatchNoForManufacturingOrder(string token, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT P2.\"U_BnDistNumber\" AS \"DistNumber\" " + PickedForOrder + " AND IFNULL(P2.\"U_BnDistNumber\", '') <> '' ORDER BY 1",
                itemCode, docEntry);
            return rs;
        }

        // Picked lines (DORBEFEN_PRE2) of the item (@p0) whose receipt line (DORBEFEN_PRE1, by its line
        // number in U_ReqItmLn) is based on the manufacturing order (@p1).
        private const string PickedForOrder = "FROM \"@DORBEFEN_PRE2\" P2 INNER JOIN \"@DORBEFEN_PRE1\" P1 ON P1.\"DocEntry\" = P2.\"DocEntry\" AND P1.\"U_LineNum\" = P2.\"U_ReqItmLn\" " +
            "WHERE P2.\"U_ItemCode\" = @p0 AND P1.\"U_BaseType\" = '999000001' AND P1.\"U_BaseEntry\" = @p1";

        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to complaints (U_TrsCpl 'Y');
        /// no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExistsComplaint(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_TrsCpl\" = 'Y'", itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>
        /// The quality control tests (DocEntry) of the item made for the transaction document (its
        /// DocEntry in U_MnfOrder) of the transaction type; with a serial number's system number
        /// (above 0), the tests of the item that hold that serial number instead. No row when there
        /// is none.
        /// </summary>
        public CTRecordset QCTestExistsForTransactionType(string token, string itemCode, int docEntry, string transType, int serialSysNumber)
        {
            var rs = new CTRecordset(token);
            if (serialSysNumber > 0)
            {
                rs.DoQuery("SELECT T0.\"DocEntry\" FROM \"@DORBEFEN_OQCT\" T0 WHERE T0.\"U_ItemCode\" = @p0 " +
                    "AND EXISTS (SELECT 1 FROM \"@DORBEFEN_QCT3\" T1 WHERE T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_SysNumber\" = @p1)",
                    itemCode, serialSysNumber);
            }
            else
            {
                rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OQCT\" WHERE \"U_ItemCode\" = @p0 AND \"U_MnfOrder\" = @p1 AND \"U_TransType\" = @p2",
                    itemCode, docEntry, transType ?? string.Empty);
            }
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>
        /// The test protocols (U_TestPrclCode) of the item that apply to manufacturing pick receipts,
        /// for the business partner or for any (no partner set); no row when there is none.
        /// </summary>
        public CTRecordset TestProtocolExistsPickReceipt(string token, string itemCode, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_TestPrclCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = @p0 AND \"U_TrsMnfPickRcpt\" = 'Y' " +
                "AND (IFNULL(\"U_TrsMnfPickRcptBp\", '') = '' OR \"U_TrsMnfPickRcptBp\" = @p1)", itemCode, bpCode ?? string.Empty);
            return rs;
        }
    }
}
