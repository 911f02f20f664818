/*
 * Turns selected manufacturing order operation lines into pick receipts and pick orders, fills
 * word names into data tables, sets the sequence number of the last row in each lines grid, and
 * copies sales order selections into the order's sales order lines. The two operation methods
 * query the operation rows, group line numbers under a document entry, hand them to an action
 * object and then open the created document and reopen the order form. Each sequence helper reads
 * the whole document from the form, finds the highest sequence, and writes the document back only
 * when the last row needs a new number. Static lookup state is reset in the static constructor.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue;
    using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Queries;
    using CylaLia.ProcessForce.API.Tools;
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.API.UI;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using CylaLia.Core.UI.Events.MenuEvents;
    using CylaLia.Core.UI.Events.SAPEvents;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.Core.DataBinding;
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds one pick receipt for the given operation lines: every queried row is sorted by
        /// its Type column, with "SC" line numbers passed as UDOlines2 and "CP" line numbers passed
        /// as UDOlines, both keyed by udo.DocEntry rather than MorEntry.
        /// </summary>
        internal static void CreateOperationsReceipt(int MorEntry, IEnumerable<int> Line, IManufacturingOrder udo, Form frm)
        {
            ICreatePickReceiptForProductionReceiptInternal action = UdoFactoryClass.CreateAction("", API.Core.ActionType.CreatePickReceiptForProductionReceipt);
            Dictionary<int, List<int>> keyValues = new Dictionary<int, List<int>>();
            Dictionary<int, List<int>> keyValuescp = new Dictionary<int, List<int>>();

            // Collects (Type, U_LineNum) pairs for each row the query returns.
            var ommitories = new List<Tuple<string, int>>();
            using (CTRecordset rs = Query.PickAndPackQueries.GetReceiptItemsFromOperations("", MorEntry, Line))
                for (var b = 0; b < rs.RecordCount; b++)
                {
                    ommitories.Add(new Tuple<string, int>(rs.Fields.Item("Type").Value, rs.Fields.Item("U_LineNum").Value));
                    rs.MoveNext();
                }
            var SClines = ommitories.Where(p => p.Item1 == "SC").Select(k => k.Item2).ToList();
            keyValues.Add(udo.DocEntry, SClines);

            var CPines = ommitories.Where(p => p.Item1 == "CP").Select(k => k.Item2).ToList();

            // Neither list is passed to the action empty: the value 999999999 is added instead.
            // SClines was already stored in keyValues, and that entry is the same list object, so
            // the added value also appears there.
            if (!CPines.Any())
                CPines.Add(999999999);
            if (!SClines.Any())
                SClines.Add(999999999);
            keyValuescp.Add(udo.DocEntry, CPines);



            action.AddManufacturingOrderDocEntry(udo.DocEntry);
            // The action is set up for operation receipts without the header, on the single order
            // added above, before DoAction runs.
            action.ReceiptType = PickOrderdReceiptType.Operations;
            action.OmmitHeader = true;

            object docEntry = action.DoAction(
                UDOlines: keyValuescp, UDOlines2: keyValues
            );
            // The status text is set only after DoAction returns; the new pick receipt is then
            // opened, followed by the manufacturing order form again so it reloads the order.
            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Manufacturing_Order_CreatingReceipt_All"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            FormOpener.OpenDocumentForm("DORBEFEN_53", docEntry.ToString(), API.Core.ObjectTypes.PickReceipt);
            FormOpener.OpenDocumentForm(frm, udo.DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
        }

        /// <summary>
        /// Builds one pick order for the given operation lines: all U_LineNum values the issue
        /// query returns for MorEntry go into a single list keyed by MorEntry, and that map is the
        /// only line input to the action.
        /// </summary>
        internal static void CreateOperationsIssue(int MorEntry, IEnumerable<int> U_LineNums, IManufacturingOrder udo, Form frm)
        { 
             
            ICreatePickOrderForProductionIssueInternal action = UdoFactoryClass.CreateAction(string.Empty, API.Core.ActionType.CreatePickOrderForProductionIssue);
            Dictionary<int, List<int>> keyValues = new Dictionary<int, List<int>>();
            
            using (CTRecordset rs = Query.PickAndPackQueries.GetIssueItemsFromOperations("", MorEntry, U_LineNums))
            {
                var U_LineNumsL = new List<int>();

                // An empty result still adds MorEntry with an empty list.
                for (var b = 0; b < rs.RecordCount; b++)
                {
                   
                    U_LineNumsL.Add(rs.Fields.Item("U_LineNum").Value);
                    rs.MoveNext();
                }

                keyValues.Add(MorEntry, U_LineNumsL);
            }

            action.AddMORDocEntry(MorEntry);
            object docEntry = action.DoAction(
                UDOlines: keyValues
            );
            // After the action, the new pick order form is opened, then the manufacturing order
            // form is reopened with udo.DocEntry.
            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_Creating_Items_Issue"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            FormOpener.OpenDocumentForm("DORBEFEN_24", docEntry.ToString(), API.Core.ObjectTypes.PickOrder);
            FormOpener.OpenDocumentForm(frm, udo.DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
        }



        /// <summary>
        /// Looks up the Code column of tableName where Field equals Value and returns it from the
        /// first row, or "" when no row matches.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            var result = "";
            var qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new[] { Field });
            using (CTRecordset Rs =
                    qm.ExecuteSimpleParameters("", new object[] { Value }))
            {
                if (Rs.RecordCount == 0)
                    return "";
                result = Rs.Fields.Item("Code").Value;

            }
            return result;
        }

        /// <summary>
        /// For each row with a non-empty U_WordCode, writes the name from Technology.GetWordName
        /// into the WordName column; rows with an empty code keep their WordName.
        /// </summary>
        public static void FillWordCodesNamesOperation(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string WordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(WordCode))
                {
                    string WordName = Technology.GetWordName("", WordCode);
                    DT.SetValue("WordName", i, WordName);
                }
            }
        }

        /// <summary>
        /// Same row-by-row fill as FillWordCodesNamesOperation, for the resources table.
        /// </summary>
        public static void FillWordCodesNamesResources(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string result = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(result))
                {
                    string WordName = Technology.GetWordName("", result);
                    DT.SetValue("WordName", i, WordName);
                }
            }
        }
        /// <summary>
        /// Static fields shared by every handler instance; their starting values are set again in
        /// the static constructor.
        /// </summary>
        static Dictionary<string, int> _resourceColumnsIndexes = null;

        static string formUid = string.Empty;

        internal static int SalesOrderCFLRowNo = -1;

        /// <summary>
        /// Item ids checked elsewhere in this handler.
        /// </summary>
        static string[] itemsthatThrowsTReschedulingMsgBox = new[] { "RtgCodeET", "Factor", "Quantity", "OprRscGrd", "23", "23_t", "24", "24_t", "Operation" };

        /// <summary>
        /// Gives the last Items row a sequence after the current highest one. Example: sequences
        /// 10, 20, 0 give number 20; the last row holds 0, not 20, so it becomes 30 and the
        /// document is written back to the form. If the last row already holds the highest value,
        /// the form is left unchanged.
        /// </summary>
        private void SetItemsSequence(SAPbouiCOM.Form form)
        {
            try
            {
                IManufacturingOrder oem = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ManufacturingOrder);

                (oem as API.Core.UIUDOBean).LoadFromForm(form, new string[] { "header", "Items", "Scraps", "CoProducts" });
                int number = 0;
                int rowCount = oem.Items.Count;
                for (int a = 0; a < rowCount; a++)
                {
                    oem.Items.SetCurrentLine(a);
                    if (oem.Items.U_Sequence > number)
                    {
                        number = oem.Items.U_Sequence;
                    }
                }
                // Only the last row is checked, so gaps or repeats in earlier rows are left as
                // they are.
                oem.Items.SetCurrentLine((rowCount) - 1);
                if (oem.Items.U_Sequence != number)
                {
                    oem.Items.U_Sequence = number + 10;
                    (oem as API.Core.UIUDOBean).LoadToForm(form);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Same rule as SetItemsSequence, applied to the CoProducts lines.
        /// </summary>
        private void SetCoproductsSequence(SAPbouiCOM.Form form)
        {
            try
            {
                IManufacturingOrder oem = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ManufacturingOrder);

                (oem as API.Core.UIUDOBean).LoadFromForm(form, new string[] { "header", "Items", "Scraps", "CoProducts" });
                int number = 0;
                int rowCount = oem.Coproducts.Count;
                for (int a = 0; a < rowCount; a++)
                {
                    oem.Coproducts.SetCurrentLine(a);
                    if (oem.Coproducts.U_Sequence > number)
                    {
                        number = oem.Coproducts.U_Sequence;
                    }
                }
                oem.Coproducts.SetCurrentLine((rowCount) - 1);
                if (oem.Coproducts.U_Sequence != number)
                {
                    oem.Coproducts.U_Sequence = number + 10;
                    (oem as API.Core.UIUDOBean).LoadToForm(form);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Same rule as SetItemsSequence, applied to the Scraps lines.
        /// </summary>
        private void SetScrapSequence(SAPbouiCOM.Form form)
        {
            try
            {
                IManufacturingOrder oem = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ManufacturingOrder);

                (oem as API.Core.UIUDOBean).LoadFromForm(form, new string[] { "header", "Items", "Scraps", "CoProducts" });
                int number = 0;
                int rowCount = oem.Scraps.Count;
                for (int a = 0; a < rowCount; a++)
                {
                    oem.Scraps.SetCurrentLine(a);
                    if (oem.Scraps.U_Sequence > number)
                    {
                        number = oem.Scraps.U_Sequence;
                    }
                }
                oem.Scraps.SetCurrentLine((rowCount) - 1);
                if (oem.Scraps.U_Sequence != number)
                {
                    oem.Scraps.U_Sequence = number + 10;
                    (oem as API.Core.UIUDOBean).LoadToForm(form);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Same rule as SetItemsSequence on U_OprSequence of the routing operations; the
        /// "Operation" matrix is also loaded from the form so those rows are read.
        /// </summary>
        private void SetOperationSequence(SAPbouiCOM.Form form)
        {
            try
            {
                IManufacturingOrder oem = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ManufacturingOrder);

                (oem as API.Core.UIUDOBean).LoadFromForm(form, new string[] { "header", "Items", "Scraps", "CoProducts", "Operation" });
                int number = 0;
                int rowCount = oem.RoutingOperations.Count;
                for (int a = 0; a < rowCount; a++)
                {
                    oem.RoutingOperations.SetCurrentLine(a);
                    if (oem.RoutingOperations.U_OprSequence > number)
                    {
                        number = oem.RoutingOperations.U_OprSequence;
                    }
                }
                oem.RoutingOperations.SetCurrentLine((rowCount) - 1);
                if (oem.RoutingOperations.U_OprSequence != number)
                {
                    oem.RoutingOperations.U_OprSequence = number + 10;
                    (oem as API.Core.UIUDOBean).LoadToForm(form);
                }
            }
            catch
            {

            }
        }

        private void LoadSalesOrdersToMor(IManufacturingOrder udo, DataSelectotEventArgs salesOrders)
        {
           if (!salesOrders.Values.Any()) return;
           // salesOrders.Row is one-based, while SetCurrentLine takes a zero-based index.
           var currentRow = salesOrders.Row - 1;
           udo.SalesOrders.SetCurrentLine(currentRow);
           var selectedOrdersCount = salesOrders.Values.Count;
           int i = 1;
           foreach (KeyValuePair<int, Dictionary<string, object>> rs in salesOrders.Values)
           {
               var soDocEntry = (int)rs.Value["DocEntry"];
               var soDocNum = rs.Value["DocNum"].ToString();
               var soLineNum = (int)rs.Value["LineNum"];

               // An entry whose DocEntry, DocNo and LineNo already sit on a filled row is skipped
               // with a warning. It still counts in i, and the current line is not moved, so the
               // next entry fills that line.
               if (udo.SalesOrders.Any(x =>
                   x.IsRowFilled() && x.U_DocEntry == soDocEntry && x.U_DocNo == soDocNum &&
                   x.U_LineNo == soLineNum))
               {
                   CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                       Translation.GetTranslatedMessage("DORBEFEN_SalesOrderSelector_EntryIsAlreadyAssignedError") +
                       " DocNum " + soDocNum, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                   i++;
                   continue;
               }

               udo.SalesOrders.U_DocEntry = soDocEntry;
               udo.SalesOrders.U_DocNo = soDocNum;
               udo.SalesOrders.U_LineNo = soLineNum;
               udo.SalesOrders.U_ItemCode = rs.Value["ItemCode"].ToString();
               udo.SalesOrders.U_ItemName = rs.Value["Dscription"].ToString();
               // U_Quantity takes InvQty, while InventoryQuantityUDS below takes the Quantity
               // column.
               udo.SalesOrders.U_Quantity = (Double)rs.Value["InvQty"];
               udo.SalesOrders.U_WhsCode = rs.Value["WhsCode"].ToString();
               udo.SalesOrders["LineNum2"] = (int)rs.Value["Line"];
               var sourceSaleOrder = udo.SalesOrders as ManufacturingOrderSalesOrders;
                   sourceSaleOrder.InventoryQuantityUDS = (double)rs.Value["Quantity"];
               sourceSaleOrder.LinkedFromMRPUDS = Translation.GetTranslatedMessage("No");
               currentRow++;
               if (i < selectedOrdersCount)
               {
                   udo.SalesOrders.AddRowAtPos(currentRow);
                   udo.SalesOrders.SetCurrentLine(currentRow);
               }
               i++;
           }
           // Ends with a blank row: if the last line is filled after the loop, an empty one is
           // appended.
           udo.SalesOrders.SetCurrentLine(udo.SalesOrders.Count - 1);
           if (udo.SalesOrders.IsRowFilled()) udo.SalesOrders.Add();
        }

        /// <summary>
        /// Sets the static fields to the same values as their initializers.
        /// </summary>
        static ManufacturingOrderEventHandler()
        {
            _resourceColumnsIndexes = null;
            formUid = string.Empty;
            SalesOrderCFLRowNo = -1;
            itemsthatThrowsTReschedulingMsgBox = new string[] { "RtgCodeET", "Factor", "Quantity", "OprRscGrd", "23", "23_t", "24", "24_t", "Operation" };
        }
    }
}
