/*
 * Gives the add-on's additional batch details record a typed form: a header bean on DORBEFEN_OABT
 * with its property and attachment lines as registered child collections, plus static loaders that
 * fill the details screen's data tables. Each loader sends one parameterised query, keyed by item
 * code and batch number, through Fill, which clears the target table and copies every table column
 * by name from the result. The query aliases therefore have to match the data table's column
 * names. The loaders keep no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails
{
    [UDOObject(ObjectTypes.AdditionalBatchDetails, ObjectTypes.AdditionalBatchDetail, ObjectTypes.AdtBtchDetails, ObjectTypes.BatchAdditionalDetails, ObjectTypes.Pf_AdditionalBatchDetails)]
    public partial class AdditionalBatchDetails : UDOBean, IAdditionalBatchDetails
    {

        private readonly AdditionalBatchDetailsProperties properties;
        private readonly AdditionalBatchDetailsAttachments attachments;

        /// <summary>
        /// Both child collections are registered with the master bean once per instance, and the
        /// objects RegisterChild returns are kept in readonly fields, so Properties and Attachments
        /// hand out the same collections on every call.
        /// </summary>
        public AdditionalBatchDetails(string token) : base(token)
        {
            properties = RegisterChild(new AdditionalBatchDetailsProperties(this));
            attachments = RegisterChild(new AdditionalBatchDetailsAttachments(this));
        }

        public IAdditionalBatchDetailsProperties Properties { get { return properties; } }
        public IAdditionalBatchDetailsAttachments Attachments { get { return attachments; } }

        /// <summary>
        /// The UDO code and the header table name bind this bean to its user-defined object; each
        /// child class names its own line table.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_AdtBtch"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OABT"; }
        }

        /// <summary>
        /// Header fields go through the base class's Get and Set, which are called with no field
        /// name; U_SysNumber and U_BaseEntry are typed int and U_BestBefDate DateTime.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public int U_SysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_SupNumber { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseType { get { return Get<string>(); } set { Set(value); } }
        public string U_DistNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public string U_Notes { get { return Get<string>(); } set { Set(value); } }
        public string U_LotNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_BestBefDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Origin { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>The batch's property lines (table DORBEFEN_ABTPRP); the DS_ values are shown, not stored.</summary>
    public class AdditionalBatchDetailsProperties : ChildBeans<IAdditionalBatchDetailsProperties>, IAdditionalBatchDetailsProperties
    {
        public AdditionalBatchDetailsProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ABTPRP"; }
        }

        /// <summary>
        /// The three U_ fields go through Get and Set like the header; the DS_ ones below use
        /// GetLineValue and SetLineValue instead.
        /// </summary>
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ActualWordValue { get { return Get<string>(); } set { Set(value); } }
        public string DS_PrpName { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_PrpUoM { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_PrpAddDate { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_PrpUpdateDate { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_WordName { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_ActiveWordName { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    /// <summary>The batch's attachment lines (table DORBEFEN_ABT6).</summary>
    public class AdditionalBatchDetailsAttachments : ChildBeans<IAdditionalBatchDetailsAttachments>, IAdditionalBatchDetailsAttachments
    {
        public AdditionalBatchDetailsAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ABT6"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BPName { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails
{
    // Written from its callers: the additional batch details screen's data handler fills the form's
    // data tables of the batch's QC tests (grid morOrdrs, QCData), complaints (CmplsData), returns
    // (RetData: Dct the document's object type, Dce its entry, as the screen's link reads them) and
    // stock (InvData), each by item code and batch number; the columns are the ones the screen reads.
    public partial class AdditionalBatchDetails
    {
        /// <summary>The QC tests of the batch (their batch lines, DORBEFEN_QCT2). The test keeps its complaint's
        /// and non-conformity's entries, which stand for their numbers too (a judgement).</summary>
        public static void LoadQualityControlReport(SAPbouiCOM.DataTables dataTables, string itemCode, string batch)
        {
            // DISTINCT is needed because the join yields one row per matching batch line, so a
            // test listing the batch on two lines would otherwise show up twice. Unlike the other
            // loaders, this one takes the data tables collection directly rather than a form.
            Fill(dataTables.Item("QCData"), "SELECT DISTINCT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_TestStatus\", T0.\"U_Status\", "
                + "T0.\"U_ComplaintNo\" AS \"CompDE\", T0.\"U_ComplaintNo\" AS \"CompDN\", T0.\"U_NcmrNo\", T0.\"U_NcmrNo\" AS \"U_NcmrDN\", T0.\"U_InsCode\" "
                + "FROM \"@DORBEFEN_OQCT\" T0 INNER JOIN \"@DORBEFEN_QCT2\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" "
                + "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Batch\" = @p1 ORDER BY T0.\"DocEntry\"", itemCode, batch);
        }

        /// <summary>The complaints of the batch (their batch lines, DORBEFEN_CPL2).</summary>
        public static void LoadComplaintsData(Form form, string itemCode, string batch)
        {
            // EXISTS rather than a join keeps one row per complaint, however many of its batch
            // lines carry the batch; CmplId, TransType and TransId are aliased to the data table's
            // column names.
            Fill(form.DataSources.DataTables.Item("CmplsData"), "SELECT T0.\"DocEntry\" AS \"CmplId\", T0.\"U_TransType\" AS \"TransType\", T0.\"U_DocNo\" AS \"TransId\", T0.\"U_Status\" "
                + "FROM \"@DORBEFEN_OCPL\" T0 WHERE T0.\"U_ItemCode\" = @p0 AND EXISTS (SELECT 1 FROM \"@DORBEFEN_CPL2\" T1 WHERE T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_Batch\" = @p1) "
                + "ORDER BY T0.\"DocEntry\"", itemCode, batch);
        }

        /// <summary>The returns and credit notes (sales and purchase) that moved the batch (the inventory transaction log).</summary>
        public static void LoadReturnsData(Form form, string itemCode, string batch)
        {
            // The log lines are joined to OBTN on item and system number so the batch's text
            // number can be compared. Each log line gives its own row, so a document that moved
            // the batch on several lines shows several rows, in log entry order.
            Fill(form.DataSources.DataTables.Item("RetData"), "SELECT T0.\"DocType\" AS \"Dct\", T0.\"DocEntry\" AS \"Dce\", T0.\"DocNum\", T1.\"Quantity\" "
                + "FROM \"OITL\" T0 INNER JOIN \"ITL1\" T1 ON T1.\"LogEntry\" = T0.\"LogEntry\" INNER JOIN \"OBTN\" T2 ON T2.\"ItemCode\" = T1.\"ItemCode\" AND T2.\"SysNumber\" = T1.\"SysNumber\" "
                + "WHERE T0.\"ItemCode\" = @p0 AND T2.\"DistNumber\" = @p1 AND T0.\"DocType\" IN (14, 16, 19, 21) ORDER BY T0.\"LogEntry\"", itemCode, batch);
        }

        /// <summary>The batch's stock per warehouse.</summary>
        public static void LoadInventoryData(Form form, string itemCode, string batch)
        {
            // As with returns, the batch's text number is resolved through OBTN; the result has
            // one row per matching OBTQ record, ordered by warehouse code.
            Fill(form.DataSources.DataTables.Item("InvData"), "SELECT T0.\"WhsCode\", T0.\"Quantity\" FROM \"OBTQ\" T0 INNER JOIN \"OBTN\" T1 ON T1.\"ItemCode\" = T0.\"ItemCode\" AND T1.\"SysNumber\" = T0.\"SysNumber\" "
                + "WHERE T0.\"ItemCode\" = @p0 AND T1.\"DistNumber\" = @p1 ORDER BY T0.\"WhsCode\"", itemCode, batch);
        }

        /// <summary>The rows of the query put into the data table's own columns (by name).</summary>
        private static void Fill(DataTable table, string sql, params object[] values)
        {
            // Clearing first means a batch with no matches leaves an empty grid instead of the
            // rows of the batch loaded before.
            table.Rows.Clear();
            // The using block disposes the recordset once every row has been copied.
            using (var rs = new CTRecordset(string.Empty))
            {
                rs.DoQuery(sql, values);
                // row counts the rows added so far, so it is always the index of the row Rows.Add
                // has just appended; the loop tests EoF first, so an empty result adds no rows.
                for (int row = 0; !rs.EoF; row++, rs.MoveNext())
                {
                    table.Rows.Add();
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        // The table's columns drive the copy: each one is looked up by name among
                        // the query's fields, and query fields with no matching column are never
                        // read.
                        string column = table.Columns.Item(i).Name;
                        object value = rs.Fields.Item(column).Value;
                        // Null and DBNull values are skipped, so the cell keeps whatever Rows.Add
                        // gave it and SetValue is never handed a null.
                        if (value != null && value != DBNull.Value)
                            table.SetValue(column, row, value);
                    }
                }
            }
        }

        /// <summary>A returns line's document: its object type (the client's number, as the returns data keep it).</summary>
        public class DocInfo
        {
            public SAPbobsCOM.BoObjectTypes docType;

            /// <summary>
            /// Convert.ToInt32 turns a null text into 0 and throws FormatException on text that is
            /// not a number; the enum cast does not check that the number is a defined member, so
            /// text such as "999" still yields a docType.
            /// </summary>
            public static DocInfo getDocInfo(string objectType)
            {
                return new DocInfo { docType = (SAPbobsCOM.BoObjectTypes)Convert.ToInt32(objectType) };
            }
        }
    }
}
