/*
 * Builds filter conditions for a sales order choose-from-list, and copies the sales order lines a
 * user picks into a manufacturing order's sales order rows. GetSalesOrdersConditions runs a query
 * and turns each returned DocEntry into an OR-joined equality condition. LoadSalesOrdersToMor
 * first gathers the item codes the order may be linked to. It then loads the matching lines of the
 * selected sales orders and writes each line not already assigned into consecutive rows, starting
 * at the row the list was opened from.
 */
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public static Conditions GetSalesOrdersConditions(string query)
        {
            var conditions = (Conditions)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
            using (var rs = new QueryManager { CommandText = query }.Execute(""))
            {
                // With no rows, a single condition comparing DocEntry to an empty value is
                // returned rather than an empty condition set.
                if (rs.RecordCount == 0)
                {
                    var condition = conditions.Add();
                    condition.Alias = "DocEntry";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = "";
                    return conditions;
                }

                for (var i = 0; i < rs.RecordCount; i++)
                {
                    //here condition is added with relationship AND and OR  and brackets  '((  ... ) OR ( ...))'
                    var condition = conditions.Add();
                    // Each condition gets one bracket pair, the first an extra opening bracket and
                    // the last an extra closing one; three rows A, B, C give ((A) OR (B) OR (C)),
                    // and a single row gives ((A)).
                    condition.BracketOpenNum = 1;
                    if (i == 0)
                    {
                        condition.BracketOpenNum += 1;
                    }
                    condition.Alias = "DocEntry";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = rs.Fields.Item("DocEntry").Value.ToString();
                    condition.BracketCloseNum = 1;
                    // Only the last condition has no relationship, since no condition follows it.
                    if (i == rs.RecordCount - 1)
                    {
                        condition.BracketCloseNum += 1;
                    }
                    else
                    {
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                    rs.MoveNext();
                }
                return conditions;
            }
        }

        void LoadSalesOrdersToMor(IManufacturingOrder udo,ChooseFromListEvent chooseFromListEvent)
        {
            var itemCodes = new List<string>();
            // For an order that already has a DocEntry, the ref list is filled with related
            // orders, and the order's own DocEntry is added so its items are included too.
            if (udo.DocEntry > 0)
            {
                List<int> itemDocEntries = new List<int>();
                (udo as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor(udo.DocEntry, ref itemDocEntries);
                itemDocEntries.Add(udo.DocEntry);

                using (var itemSalesOrders = Query.TechnologyQueries.GetItemCodesForSalesOrdersForMORs("",itemDocEntries))
                {
                    for (int i = 0; i < itemSalesOrders.RecordCount; i++)
                    {
                        itemCodes.Add(itemSalesOrders.Fields.Item("ItemCode").Value);
                        itemSalesOrders.MoveNext();
                    }
                }
            }
            else
            {
                // Without a DocEntry, item codes come from the order data held in memory.
                itemCodes.AddRange(GetItemCodesToSalesOrder(udo));
            }
            // Returning here also keeps both IN lists below from being empty.
            if (chooseFromListEvent.SelectedObjects.Rows.Count == 0 || !itemCodes.Any())
            {
                return;
            }
            
            var selectedDocEntrys = new List<int>();
            for (int i = 0; i < chooseFromListEvent.SelectedObjects.Rows.Count; i++)
                selectedDocEntrys.Add(chooseFromListEvent.SelectedObjects.GetValue("DocEntry", i));


            //insert SalesOrders into empty rows in MOR MORSalesOrder from selecter
            var rowToInsertIndex = chooseFromListEvent.Row - 1;
            // Only lines whose item is among the collected codes are returned, ordered by sales
            // order and line position so rows are filled in document order; VisOrder plus one
            // gives a one-based position.
            using (var salesOrders = new QueryManager { CommandText = @"SELECT RDR1.""ItemCode"", ORDR.""DocEntry"", ORDR.""DocNum"", RDR1.""LineNum"", RDR1.""VisOrder""+1 as ""VisOrder"", RDR1.""Dscription"", RDR1.""InvQty"" ""Quantity"", RDR1.""WhsCode"" FROM ORDR INNER JOIN RDR1 ON ORDR.""DocEntry"" = RDR1.""DocEntry"" WHERE RDR1.""ItemCode"" IN (@ItemCodes) AND ORDR.""DocEntry"" IN (@SalesOrderDocEntrys) order by ORDR.""DocEntry"", RDR1.""VisOrder""" })
            {
                // Both lists are turned into IN clause text by GenerateSqlInStatment before being
                // bound.
                salesOrders.AddParameter("ItemCodes", QueryManager.GenerateSqlInStatment(itemCodes));
                salesOrders.AddParameter("SalesOrderDocEntrys", QueryManager.GenerateSqlInStatment(selectedDocEntrys));
                using (var rs = salesOrders.Execute(""))
                {
                    // The same Fields object is read again after each MoveNext, so it always gives
                    // the current record's values.
                    var rsFields = rs.Fields;
                    var rowsInserted = 0;
                    for (var i = 0; i < rs.RecordCount; i++)
                    {
                        var docEntry = (int)rsFields.Item("DocEntry").Value;
                        var docNo = rsFields.Item("DocNum").Value.ToString();
                        var lineNo = (int)rsFields.Item("LineNum").Value;
                        // A line already held in a filled row with the same DocEntry, DocNum and
                        // LineNum only raises a warning and does not use up a row.
                        if (udo.SalesOrders.Any(x => x.IsRowFilled() && x.U_DocEntry == docEntry
                                                            && x.U_DocNo == docNo && x.U_LineNo == lineNo))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_SalesOrderSelector_EntryIsAlreadyAssignedError")} DocNum {docNo}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        }
                        else
                        {
                            // rowsInserted counts only written lines, so skipped duplicates leave
                            // no gaps; starting at row index 2, three new lines fill rows 2, 3 and
                            // 4.
                            var rowToEdit = rowToInsertIndex + rowsInserted;
                            udo.SalesOrders.SetCurrentLine(rowToEdit);
                            udo.SalesOrders.U_DocEntry = docEntry;
                            udo.SalesOrders.U_DocNo = docNo;
                            udo.SalesOrders.U_LineNo = lineNo;
                            udo.SalesOrders.U_ItemCode = rsFields.Item("ItemCode").Value;
                            udo.SalesOrders.U_ItemName = rsFields.Item("Dscription").Value;
                            udo.SalesOrders.U_Quantity = rsFields.Item("Quantity").Value;
                            udo.SalesOrders.U_WhsCode = rsFields.Item("WhsCode").Value;
                            ((ManufacturingOrderSalesOrders)udo.SalesOrders).LineNum2 = rsFields.Item("VisOrder").Value.ToString();
                            // When the edited row is the last one, an empty row is appended so the
                            // next line has somewhere to go; with Count 3 and rowToEdit 2, 3 <= 3
                            // adds a row.
                            if (udo.SalesOrders.Count <= rowToEdit + 1)
                            {
                                udo.SalesOrders.Add();
                            }
                            rowsInserted++;
                        }
                        rs.MoveNext();
                    }
                }
            }
        }
    }
}
