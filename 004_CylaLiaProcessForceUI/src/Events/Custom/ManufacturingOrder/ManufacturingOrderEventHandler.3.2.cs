/*
 * Restricts a sales order choose-from-list to the DocEntry values a query returns, and copies
 * lines of the sales orders picked in that list into the sales order rows of a manufacturing
 * order. GetSalesOrdersConditions is static and stands alone. LoadSalesOrdersToMor reads the
 * picked entries from a ChooseFromListEvent and queries their lines for the order's item code. It
 * writes each line not yet assigned into consecutive rows, starting at the row the event came
 * from, and shows a status bar warning for each line that is already assigned.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using CylaLia.Core;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.Models.Queries;
    using CylaLia.ProcessForce.UI.Screen;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds one DocEntry equality condition per query row, so the query must return a
        /// DocEntry column.
        /// </summary>
        public static Conditions GetSalesOrdersConditions(string query)
        {
            Conditions ret = new Conditions();
            using (var rs = new QueryManager
            {
                CommandText = query
            }.Execute())
            {
                var cnt = rs.RecordCount;
                // An empty result still yields one condition, comparing DocEntry with an empty
                // value, rather than an empty set.
                if (cnt == 0)
                {
                    Condition condition = ret.Add();
                    condition.Alias = "DocEntry";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = "";
                    return ret;
                }
                // For rows 5, 8 and 9 this builds ((DocEntry=5) OR (DocEntry=8) OR (DocEntry=9)).
                // The first condition opens two brackets, the last closes two, and every condition
                // but the last carries the OR relationship.
                for (int i = 0; i < cnt; i++)
                {
                    Condition condition = ret.Add();
                    condition.BracketOpenNum = 1;
                    if (i == 0)
                    {
                        condition.BracketOpenNum++;
                    }
                    condition.Alias = "DocEntry";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = rs.Fields.Item("DocEntry").Value.ToString();
                    condition.BracketCloseNum = 1;
                    if (i == cnt - 1)
                    {
                        condition.BracketCloseNum++;
                    }
                    else
                    {
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                    rs.MoveNext();
                }
            }
            return ret;
        }

        private void LoadSalesOrdersToMor(IManufacturingOrder udo, ChooseFromListEvent chooseFromListEvent)
        {
            var itemCode = udo.U_ItemCode;
            // Nothing is changed when no entries were picked or the order has no item code.
            if (chooseFromListEvent.SelectedObjects.Rows.Count == 0 || string.IsNullOrEmpty(itemCode))
                return;
            var docentries = new List<int>();
            for (int i = 0; i < chooseFromListEvent.SelectedObjects.Rows.Count; i++)
            {
                docentries.Add(chooseFromListEvent.SelectedObjects.GetValue("DocEntry", i));
            }

            // The event's Row minus one is the first line index passed to SetCurrentLine, so event
            // row 3 writes from index 2.
            var visOrder = chooseFromListEvent.Row - 1;
            using (var rs = QueryManager.CreateRecordset())
            {
                // Single quotes in the item code are doubled, and the entries are integers joined
                // into the IN list. Sorting by DocEntry and VisOrder writes lines in document
                // order, and VisOrder plus one is later stored in LineNum2.
                var query = $@"SELECT ORDR.""DocEntry"", ORDR.""DocNum"", RDR1.""LineNum"", RDR1.""VisOrder""+1 as ""VisOrder"", RDR1.""Dscription"", RDR1.""InvQty"" ""Quantity"", RDR1.""WhsCode"" FROM ORDR INNER JOIN RDR1 ON ORDR.""DocEntry"" = RDR1.""DocEntry"" WHERE RDR1.""ItemCode"" = N'{itemCode.Replace("'", "''")}' AND ORDR.""DocEntry"" IN ({string.Join(", ", docentries)}) order by ORDR.""DocEntry"", RDR1.""VisOrder""";
                rs.DoQuery(query);
                var fields = rs.Fields;
                var written = 0;
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    int docEntry = fields.Item("DocEntry").Value;
                    string docNo = fields.Item("DocNum").Value.ToString();
                    int lineNo = fields.Item("LineNum").Value;
                    // A line counts as assigned only when a filled row matches its entry, document
                    // number and line number.
                    if (udo.SalesOrders.Any(x => x.IsRowFilled() && x.U_DocEntry == docEntry && x.U_DocNo == docNo && x.U_LineNo == lineNo))
                    {
                        Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_SalesOrderSelector_EntryIsAlreadyAssignedError")} DocNum {docNo}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                    else
                    {
                        // Only written lines advance the target row, so skipped lines leave no
                        // gap.
                        var row = visOrder + written++;
                        udo.SalesOrders.SetCurrentLine(row);
                        udo.SalesOrders.U_DocEntry = docEntry;
                        udo.SalesOrders.U_DocNo = docNo;
                        udo.SalesOrders.U_LineNo = lineNo;
                        udo.SalesOrders.U_ItemCode = itemCode;
                        udo.SalesOrders.U_ItemName = fields.Item("Dscription").Value.ToString();
                        udo.SalesOrders.U_Quantity = fields.Item("Quantity").Value;
                        udo.SalesOrders.U_WhsCode = fields.Item("WhsCode").Value.ToString();
                        ((ManufacturingOrderSalesOrders)udo.SalesOrders).LineNum2 = fields.Item("VisOrder").Value.ToString();
                        // When the written row is the last one, an empty row is appended so the
                        // next line has a target. For example, row 2 with Count 3 adds a fourth
                        // row.
                        if (udo.SalesOrders.Count <= row + 1)
                        {
                            udo.SalesOrders.Add();
                        }
                    }
                    // Advances for skipped lines too, so each result row is read exactly once.
                    rs.MoveNext();
                }
            }
        }
    }
}
