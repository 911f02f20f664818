using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using SAPbouiCOM;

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
