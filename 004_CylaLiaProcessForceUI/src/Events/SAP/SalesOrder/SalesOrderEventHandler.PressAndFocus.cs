/*
 * Handles item events on the sales order form that this partial class receives. Pressing the tab
 * "asgMorTab" fills the "asgMorDt" data table with the manufacturing orders assigned to the order.
 * Link presses open either a bill of materials for an item line or a manufacturing order from that
 * table. Focus on the item or description column of a line that has a record in "@DORBEFEN_MOR6"
 * triggers a warning or error. Focus on items "12" or "40" stores per-form snapshots of the line
 * delivery dates or shipping addresses. _restoreOkMode, shared by the click and press handlers,
 * returns the form to OK mode after the table is filled.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Constants.UDT;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using CylaLia.Core.UI.Tools.MatrixHelpers;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.Core.DI.Extensions;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.Tools.DbTranslation;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Constants.Forms;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        public SalesOrderEventHandler()
        {
            // The row marker starts at -1 before any row has been recorded.
            _rowNumber = -1;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Panel switching runs on every item press, before the tab check.
            SwitchPanels(ref itemEvent);

            Form frm = itemEvent.CurrentForm;
            // The mode is captured before the table is filled so that the form can be returned to
            // OK mode afterwards.
            _restoreOkMode = (frm.Mode == BoFormMode.fm_OK_MODE);

            if (itemEvent.ItemUID == "asgMorTab")
            {
                try
                {
                    frm.Freeze(true);

                    // Item "8" holds the document entry and combo "88" holds the object code; both
                    // must parse as integers, or the exception goes to the catch below.
                    int docEntry = Convert.ToInt32((frm.Items.Item("8").Specific as EditText).Value);
                    int docObjectCode = Convert.ToInt32((frm.Items.Item("88").Specific as ComboBox).Selected.Value);

                    // A result of -1 means no sales order was resolved for this document, and the
                    // table is then emptied.
                    var salesOrderDocEntry = GetSalesOrderDocEntry(docEntry, docObjectCode);

                    _ = frm.Items.Item("asgMorMtx").Specific;

                    if (salesOrderDocEntry != -1)
                    {
                        // The rows are rebuilt from scratch on each tab press: cleared first, then
                        // one row added per order.
                        var assigendManufacturingOrders = GetAssignedManufacturingOrders((int)salesOrderDocEntry);
                        if (assigendManufacturingOrders.Count > 0)
                        {
                            //Get the target datatable
                            DataTable targetTable = frm.DataSources.DataTables.Item("asgMorDt");

                            //Clear old rows
                            targetTable.Rows.Clear();

                            //Add the new rows
                            targetTable.Rows.Add(assigendManufacturingOrders.Count);

                            //Add data to datatable
                            for (int i = 0; i < assigendManufacturingOrders.Count; i++)
                            {
                                // The row number column is 1-based, so index 0 shows as 1.
                                targetTable.SetValue("rowNoCol", i, (i + 1));
                                targetTable.SetValue("morDcECol", i, assigendManufacturingOrders[i].DocEntry);
                                targetTable.SetValue("morDcNCol", i, assigendManufacturingOrders[i].DocNum);
                                targetTable.SetValue("sOrLnNCol", i, assigendManufacturingOrders[i].LineNo);
                                targetTable.SetValue("sOrLnCol", i, assigendManufacturingOrders[i].SalesOrderLineNumber + 1);
                                targetTable.SetValue("morItCCol", i, assigendManufacturingOrders[i].ItemCode);
                                targetTable.SetValue("morItDCol", i, assigendManufacturingOrders[i].ItemName);
                                // The raw status is turned into a translated display text before
                                // it is stored.
                                targetTable.SetValue("morStatCol", i, MORStatusTrans.GetTranslatedStatus(assigendManufacturingOrders[i].MORStatus));
                                targetTable.SetValue("morPQtyCol", i, assigendManufacturingOrders[i].MORPlannedQuantity);
                                targetTable.SetValue("morReqDCol", i, assigendManufacturingOrders[i].MORRequiredDate);
                            }

                            // OK mode is restored only when assigned orders were written; the
                            // empty branches leave the mode as it is.
                            if (_restoreOkMode)
                            {
                                frm.Mode = BoFormMode.fm_OK_MODE;
                                _restoreOkMode = false;
                            }
                        }
                        else
                        {
                            //Get the target datatable
                            DataTable targetTable = frm.DataSources.DataTables.Item("asgMorDt");
                            //Clear rows
                            targetTable.Rows.Clear();
                        }
                    }
                    else
                    {
                        //Get the target datatable
                        DataTable targetTable = frm.DataSources.DataTables.Item("asgMorDt");
                        //Clear rows
                        targetTable.Rows.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading the header or filling the table is logged and
                    // shown, and the press event continues.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form is unfrozen and released on every path through this branch,
                    // including after an exception.
                    frm.Freeze(false);

                    Memory.ReleaseComObject(frm);
                }
            }
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // OK mode is noted on the click, before the press handler reads the mode.
            if (itemEvent.ItemUID == "asgMorTab"
                && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                _restoreOkMode = true;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;

            // Column "1" of item matrix "38" is the item link. That link opens a bill of materials
            // for the row's item and revision.
            if (itemEvent.ColUID == "1")
            {
                Matrix matrix = currentForm.Items.Item("38").Specific as Matrix;

                string revision = (matrix.Columns.Item("U_Revision").Cells.Item(itemEvent.Row).Specific as EditText).Value;

                // Without a revision only a warning is shown and the bubble state is not changed
                // here.
                if (!string.IsNullOrEmpty(revision))
                {
                    string itemCode = (matrix.Columns.Item("1").Cells.Item(itemEvent.Row).Specific as EditText).Value;
                    string docEntry = string.Empty;

                    // Any licence result other than NoLicense lets the user open the bill of
                    // materials form.
                    if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != MissingLicenseType.NoLicense)
                    {
                        // When a matching bill of materials exists, its entry comes back in
                        // docEntry and the standard link action is cancelled. Otherwise the event
                        // bubbles so that the default link behaviour runs.
                        if (this.IsItemBillOfMaterials(itemCode, revision, out docEntry))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", docEntry, ObjectTypes.BillOfMaterials, inNewObjectMode: false);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NoProcessForceBomForSuchItemAndRevision"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(true);
                        }
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NoProperUserLicence"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        SetBubbleEvent(true);
                    }
                }
                else
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PleaseFillRevision"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
                // The form and matrix are released only in this column branch; the "morDcNCol"
                // branch below uses currentForm unreleased.
                Memory.ReleaseComObject(currentForm, matrix);
            }

            // A link in the assigned orders table opens the manufacturing order whose DocEntry is
            // in the same row.
            if (itemEvent.ColUID == "morDcNCol")
            {
                var targetTable = currentForm.DataSources.DataTables.Item("asgMorDt");
                if (targetTable != null)
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm(
                        "DORBEFEN_6",
                        targetTable.GetValue("morDcECol", itemEvent.Row).ToString(),
                        ObjectTypes.ManufacturingOrder);
                }

                // The default link action is cancelled even when the data table was not found.
                this.SetBubbleEvent(false);
            }
        }

        public static void SetGuardDeliveryAndReceiveDateTime(bool value)
        {
            // The flag is static, so the value applies to every handler instance.
            _GuardDeliveryAndReceiveDateTime = value;
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "38")
            {
                // Columns "1" and "3" of item matrix "38" are checked for a linked
                // "@DORBEFEN_MOR6" record. The record matches on the document entry in item "8"
                // and on the zero-based line number.
                if (itemEvent.ColUID == "1" || itemEvent.ColUID == "3")
                {
                    string id = (itemEvent.CurrentForm.Items.Item("8").Specific as EditText).Value;
                    QueryManager qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_MOR6";
                    qm.SetSimpleWhereFields(new string[] { "U_DocNo", "U_LineNo" });
                    qm.SetSimpleResultFields(new string[] { "U_LineNo" });

                    using (CTRecordset Rs = qm.ExecuteSimpleParameters("", new object[] { id, itemEvent.Row - 1 }))
                    {
                        if (Rs.RecordCount > 0)
                        {
                            // With configuration flag U_UCSOL set to "Y", a TAB keystroke moves
                            // focus off the cell and an error is shown; any other value only gives
                            // a warning.
                            if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_UCSOL") == "Y")
                            {
                                Matrix itemsMatrix = itemEvent.CurrentForm.Items.Item("38").Specific;
                                ConnectionHolder.Application.SendKeys("{TAB}");
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_SalesOrderBlockChangeItem"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_SalesOrderWarnChangeItem"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                            }
                        }
                    }
                }
            }

            // The items matrix is fetched on every focus event, whatever item received focus, and
            // released at the end.
            var item = itemEvent.CurrentForm.Items.Item("38");
            var matrix = (item.Specific as Matrix);
            if (itemEvent.ItemUID == "12")
            {
                var listOfDeliveryDates = new List<string>();

                // The loop runs from row 1 to RowCount - 1, so the last matrix row is not read;
                // with 5 rows, rows 1 to 4 are collected.
                for (int k = matrix.RowCount - 1, j = 1; j <= k; j++)
                {
                    var date = matrix.GetCellSpecific("25", j).Value;
                    listOfDeliveryDates.Add(date);
                }
                // The dates are kept per form UID under the ListOfDeliveryDates key.
                FormDataHolder.SetResource(FormUID, ListOfDeliveryDates, listOfDeliveryDates);
            }
            else if (itemEvent.ItemUID == "40")
            {
                var listOfShippingAddresses = new List<string>();

                for (int k = matrix.RowCount - 1, j = 1; j <= k; j++)
                {
                    // Column "276" is read here although the variable is named date; the values go
                    // into the shipping address list.
                    var date = matrix.GetCellSpecific("276", j).Value;
                    listOfShippingAddresses.Add(date);
                }
                FormDataHolder.SetResource(FormUID, ListOfShippingAddresses, listOfShippingAddresses);
            }
            Memory.ReleaseComObject(item, matrix);
        }
    }
}
