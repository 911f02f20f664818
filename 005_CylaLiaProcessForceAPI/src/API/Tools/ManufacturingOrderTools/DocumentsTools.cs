using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools
{
    /// <summary>The documents posted for a manufacturing order.</summary>
    public static partial class DocumentsTools
    {
        /// <summary>
        /// The order's linked document lines: its goods issue lines (IGE1, type 60) and journal lines (JDT1,
        /// type 30), which carry the order in the fields 001 gives them (U_DocEntry, U_MOREntry). The line an
        /// adjustment adjusts is its base (U_BaseType, U_BaseEntry, U_BaseLine), where 001's upgrade that
        /// dropped the order's documents table (MOR5) put it.
        /// </summary>
        // A judgement: goods receipt lines (IGN1) carry no order field in 001, so only those that adjust (reverse) one of the
        // order's goods issue lines are among them, through their base.
        public static List<DocumentsRecord> GetLinkedDocumentsCollection(string token, int docEntry)
        {
            var result = new List<DocumentsRecord>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T.\"DocEntry\" AS \"OperEntry\", '60' AS \"OperType\", T.\"LineNum\" AS \"OperLine\", " +
                    "T.\"U_BaseEntry\", T.\"U_BaseType\", T.\"U_BaseLine\" FROM \"IGE1\" T WHERE T.\"U_DocEntry\" = @p0 " +
                    "UNION ALL SELECT T.\"TransId\", '30', T.\"Line_ID\", T.\"U_BaseEntry\", T.\"U_BaseType\", T.\"U_BaseLine\" " +
                    "FROM \"JDT1\" T WHERE T.\"U_MOREntry\" = @p1 " +
                    "UNION ALL SELECT R.\"DocEntry\", '59', R.\"LineNum\", R.\"U_BaseEntry\", R.\"U_BaseType\", R.\"U_BaseLine\" FROM \"IGN1\" R JOIN \"IGE1\" T " +
                    "ON R.\"U_BaseType\" = '60' AND R.\"U_BaseEntry\" = T.\"DocEntry\" AND R.\"U_BaseLine\" = T.\"LineNum\" WHERE T.\"U_DocEntry\" = @p2",
                    Convert.ToString(docEntry), docEntry, Convert.ToString(docEntry));
                while (!rs.EoF)
                {
                    result.Add(new DocumentsRecord
                    {
                        DocEntry = docEntry,
                        OperationEntry = Convert.ToInt32(rs.Fields.Item("OperEntry").Value ?? 0),
                        OperationType = Convert.ToString(rs.Fields.Item("OperType").Value),
                        OperationLine = Convert.ToInt32(rs.Fields.Item("OperLine").Value ?? 0),
                        AdjustOperationEntry = Convert.ToInt32(rs.Fields.Item("U_BaseEntry").Value ?? 0),
                        AdjustOperationType = Convert.ToString(rs.Fields.Item("U_BaseType").Value),
                        AdjustOperationLine = Convert.ToInt32(rs.Fields.Item("U_BaseLine").Value ?? 0)
                    });
                    rs.MoveNext();
                }
            }
            return result;
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools
{
    public static partial class DocumentsTools
    {
        /// <summary>
        /// Fills the order screen's documents table ("Documents") with the linked documents of the order on the form
        /// (GetLinkedDocumentsCollection): one row per document line (LineNum from 1, the row number its matrix shows), with the
        /// line it adjusts; an order not yet added has none. The matrix of the table then shows them.
        /// </summary>
        public static void LoadLinkedDocuments(Form form)
        {
            int docEntry;
            int.TryParse(form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("DocEntry", 0).Trim(), out docEntry);
            DataTable table = form.DataSources.DataTables.Item("Documents");
            table.Rows.Clear();
            foreach (DocumentsRecord record in docEntry > 0 ? GetLinkedDocumentsCollection(string.Empty, docEntry) : new System.Collections.Generic.List<DocumentsRecord>())
            {
                table.Rows.Add();
                int row = table.Rows.Count - 1;
                table.SetValue("DocEntry", row, record.DocEntry);
                table.SetValue("LineNum", row, row + 1);
                table.SetValue("OperEntry", row, record.OperationEntry);
                table.SetValue("OperType", row, record.OperationType);
                table.SetValue("OperLine", row, record.OperationLine);
                table.SetValue("AdjustEntry", row, record.AdjustOperationEntry);
                table.SetValue("AdjustType", row, record.AdjustOperationType ?? string.Empty);
                table.SetValue("AdjustLine", row, record.AdjustOperationLine);
            }
            ((Matrix)form.Items.Item("Documents").Specific).LoadFromDataSource();
        }
    }
}
