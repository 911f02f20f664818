/*
 * Fills the sales-order selector form's matrix with the sales order lines for a manufacturing
 * order's item. When a form of the selector type is initialized, it takes the sales orders handed
 * over through SalesOrdersDataTransferer under the manufacturing order form's UID. It builds a SQL
 * Server or HANA query limited to those document entries and the item code, then writes one matrix
 * row per result line. SalesOrdersSelectorEventHandler.ManufacturingOrderFormUid must be set
 * before the form loads: it is read while the query is built and cleared right after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Constants;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.SalesOrdersSelector;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SalesOrdersSelector
{
    [LoadForm("DORBEFEN_SOSF", "UI/Forms/Custom/SalesOrdersSelector/DORBEFEN_SalesOrdersSelectorForm.xml", new string[] { "morSalOrd1" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
    class SalesOrdersSelectorForm : AbstractFormInitializer
    {
        public SalesOrdersSelectorForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Other form types passed to this initializer are left untouched.
            if (form.TypeEx == Constants.CustomForms.MOR.SalesOrdersSelector.FormType)
            {
                Matrix matrix = form.Items.Item(Constants.CustomForms.MOR.SalesOrdersSelector.Matrix).Specific as Matrix;

                var columns = matrix.Columns;
                var colRowNo = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.RowNoColumn);
                var colDocEntry = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.DocumentEntryColumn);
                var colDocNum = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.DocumentNoColumn);
                var colLineNum = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.DocumentLineNoColumn);
                var colItemCode = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.ItemCodeColumn);
                var colItemDescription = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.ItemDescriptionColumn);
                var colQuantity = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.QuantityColumn);
                var colWhsCode = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.WarehouseCodeColumn);
                var colSalesOrderLine = columns.Item(Constants.CustomForms.MOR.SalesOrdersSelector.SalesLineColumn);

                // The recordset is disposed in the finally block, even when the query or a cell
                // write throws.
                CylaLia.Core.DI.Database.CTRecordset recordSet = CylaLia.Core.DI.Database.QueryManager.CreateRecordset(string.Empty);
                try
                {
                    string query = BuildSqlSelectStatement(SalesOrdersDataTransferer.Get(SalesOrdersSelectorEventHandler.ManufacturingOrderFormUid));
                    // Cleared only after BuildSqlSelectStatement has read it, both for the
                    // transferred order list and for the manufacturing order entry. A later load
                    // without a newly set UID therefore gets an empty UID.
                    SalesOrdersSelectorEventHandler.ManufacturingOrderFormUid = "";
                    recordSet.DoQuery(query);

                    int recordCount = recordSet.RecordCount;
                    // Matrix rows are 1-based while i counts from 0, so the third record fills row
                    // 3 and shows "3" in the row-number column.
                    int rowNum = 1;
                    for (int i = 0; i < recordCount; i++)
                    {
                        matrix.AddRow();
                        ((EditText)colRowNo.Cells.Item(rowNum).Specific).Value = rowNum.ToString();
                        ((EditText)colDocEntry.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("DocEntry").Value.ToString();
                        ((EditText)colDocNum.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("DocNum").Value.ToString();
                        ((EditText)colLineNum.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("LineNum").Value.ToString();
                        ((EditText)colItemCode.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("ItemCode").Value.ToString();
                        ((EditText)colItemDescription.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("Dscription").Value.ToString();
                        ((EditText)colQuantity.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("Quantity").Value.ToString();
                        ((EditText)colWhsCode.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("WhsCode").Value.ToString();
                        ((EditText)colSalesOrderLine.Cells.Item(rowNum).Specific).Value = recordSet.Fields.Item("VisOrder").Value.ToString();

                        // Advances after the row is filled; without it every row would repeat the
                        // first record.
                        recordSet.MoveNext();
                        rowNum++;
                    }
                }
                finally
                {
                    if (recordSet != null) recordSet.Dispose();
                }
            }
        }

        // Scans the form's items in order and stops at the first whose UniqueID matches. It
        // returns false when no item matches or the form has no items.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            var returnValue = false;
            var itemEnumerator = form.Items.GetEnumerator();
            while (itemEnumerator.MoveNext())
            {
                if (((Item)itemEnumerator.Current).UniqueID == uniqueId)
                {
                    returnValue = true;
                    break;
                }
            }
            return returnValue;
        }

        private string BuildSqlSelectStatement(List<SalesOrderData> salesOrders)
        {
            // Reads U_ItemCode from the @DORBEFEN_OMOR row whose DocEntry is the manufacturing
            // order entry for the current form UID.
            string itemCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OMOR", "U_ItemCode", "DocEntry", Events.Helpers.SalesOrdersDataTransferer.GetMorDocEntry(Events.Custom.SalesOrdersSelector.SalesOrdersSelectorEventHandler.ManufacturingOrderFormUid));
            // Doubles single quotes so that an item code like AB'C becomes AB''C inside the N'...'
            // literal. A null item code becomes an empty string.
            string safeItemCode = (itemCode ?? string.Empty).Replace("'", "''");
            StringBuilder sentence = new StringBuilder();
            if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.SqlServer)
            {
                // VisOrder is zero-based, so adding 1 shows the first line as 1. InvQty is aliased
                // to Quantity because InitializeForm reads the field by that name.
                sentence.Append(string.Format("SELECT ORDR.DocEntry, ORDR.DocNum, RDR1.LineNum,(RDR1.VisOrder+1) as VisOrder, RDR1.ItemCode, RDR1.Dscription, RDR1.InvQty \"Quantity\", RDR1.WhsCode FROM ORDR INNER JOIN RDR1 ON ORDR.DocEntry = RDR1.DocEntry WHERE RDR1.ItemCode = N'{0}' AND ORDR.DocEntry IN (", safeItemCode));
            }
            else if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
            {
                // Same columns with quoted identifiers for HANA, including the VisOrder and
                // Quantity aliases the row-filling loop reads.
                sentence.Append(string.Format("SELECT ORDR.\"DocEntry\", ORDR.\"DocNum\", RDR1.\"LineNum\", RDR1.\"VisOrder\"+1 as \"VisOrder\", RDR1.\"ItemCode\", RDR1.\"Dscription\", RDR1.\"InvQty\" \"Quantity\", RDR1.\"WhsCode\" FROM ORDR INNER JOIN RDR1 ON ORDR.\"DocEntry\" = RDR1.\"DocEntry\" WHERE RDR1.\"ItemCode\" = N'{0}' AND ORDR.\"DocEntry\" IN (", safeItemCode));
            }
            else
            {
                // Any other database type throws before the IN list is built.
                throw new Exception("This database connection type is not supported.");
            }

            // A single entry closes the list at once, so DocEntry 15 gives "IN (15)".
            if (salesOrders.Count == 1)
            {
                sentence.Append(salesOrders[0].DocEntry);
                sentence.Append(")");

                if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.SqlServer)
                {
                    // Ordering by document and then line sequence keeps each order's lines
                    // together and in their document order.
                    sentence.Append(" order by ORDR.DocEntry,RDR1.VisOrder");
                }
                else if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
                {
                    sentence.Append(" order by ORDR.\"DocEntry\", RDR1.\"VisOrder\"");
                }
                return sentence.ToString();
            }
            else if (salesOrders.Count > 1)
            {
                // Every entry but the last is followed by ", " and the last one by ")". Entries
                // 15, 20 and 31 give "IN (15, 20, 31)" followed by the ORDER BY clause.
                for (int i = 0; i < salesOrders.Count; i++)
                {
                    if (i != salesOrders.Count - 1)
                    {
                        sentence.Append(salesOrders[i].DocEntry);
                        sentence.Append(", ");
                    }
                    else
                    {
                        sentence.Append(salesOrders[i].DocEntry);
                        sentence.Append(")");

                        if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.SqlServer)
                        {
                            sentence.Append(" order by ORDR.DocEntry,RDR1.VisOrder");
                        }
                        else if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
                        {
                            sentence.Append(" order by ORDR.\"DocEntry\", RDR1.\"VisOrder\"");
                        }
                    }
                }
                return sentence.ToString();
            }
            // An empty order list returns an empty string instead of a query with an empty IN
            // list.
            return String.Empty;
        }
    }
}
