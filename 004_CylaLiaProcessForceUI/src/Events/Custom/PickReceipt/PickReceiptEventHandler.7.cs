/*
 * Handles item events on the pick receipt form named in the EnableEvent attribute. Ctrl+Tab in the
 * rqIPiQCol column of matrix preRqIMtx opens the batch/serial selector for that row. Pressing
 * button "1" in add or update mode, with U_AutoReceipt set to Y and at least one filled line with
 * a picked quantity, builds the document from the form, generates pick items for all lines and
 * checks them. It then adds or updates the document itself and cancels the standard button action.
 * Quantity-mismatch exceptions reopen the selector on the first serial- or batch-managed line.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Functional;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.MenuManagement;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Character 9 is Tab, so this reacts only to Ctrl+Tab inside the rqIPiQCol column; a
            // click on the rqIUoMCol cell of the same row follows before the document is read.
            if (itemEvent.ItemUID == "preRqIMtx" && itemEvent.ColUID == "rqIPiQCol" && itemEvent.CharPressed == 9 && itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
            {
                ((itemEvent.CurrentForm.Items.Item("preRqIMtx").Specific as Matrix).Columns.Item("rqIUoMCol").Cells.Item(itemEvent.Row)).Click(BoCellClickType.ct_Regular, 0);
                // A fresh document is filled from the current form contents, so it includes any
                // values not yet saved.
                var pr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickReceipt) as IPickReceipt;
                (pr as UIUDOBean).LoadFromForm(itemEvent.CurrentForm, true);
                pr.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                // Manage type "N" gets only a warning; any other type opens the selector on the
                // same 0-based line.
                if (ItemUtils.GetItemManageType(string.Empty, pr.RequiredItems.U_ItemCode) == "N")
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NotManagedByBatchNeitherSerials"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                }
                else
                {
                    PickReceiptHelper.ShowSelector(itemEvent.CurrentForm, pr, itemEvent.Row - 1);
                }
            }
        }

        /// <summary>
        /// Runs before the click is processed, so calling SetBubbleEvent(false) stops the form's
        /// own handling of button "1".
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The mode is read before focus changes and freezing.
            var mode = getMode(itemEvent.CurrentForm);
            if (itemEvent.ItemUID == "1")
            {
                if (mode == BoFormMode.fm_UPDATE_MODE || mode == BoFormMode.fm_ADD_MODE)
                {
                    var f = itemEvent.CurrentForm;
                    // Created outside the try so that the catch blocks can pass it to
                    // ShowSelector.
                    IPickReceipt pr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickReceipt);
                    try
                    {
                        // Every path through the try, including early returns and exceptions,
                        // reaches the finally that unfreezes the form.
                        f.Freeze(true);
                        if (!f.Selected)
                        {
                            f.Select();
                        }

                        // Remembers the active item, falling back to refValue when none is active,
                        // so focus can return there after the detour through porRmkBox.
                        var focusItem = string.IsNullOrEmpty(itemEvent.CurrentForm.ActiveItem) ? "refValue" : itemEvent.CurrentForm.ActiveItem;
                        FormTools.SetFocusSafeOnEditTextItem(f, "porRmkBox");
                        FormTools.SetFocusSafeOnEditTextItem(f, focusItem);

                        // This checks the active item again after the focus moves above.
                        if (itemEvent.CurrentForm.ActiveItem == "preRqIMtx")
                        {
                            var mx = itemEvent.CurrentForm.Items.Item("preRqIMtx").Specific as Matrix;
                            var cf = mx.GetCellFocus();
                            try
                            {
                                if (mx.Columns.Item(cf.ColumnIndex).UniqueID == "rqIPiQCol")
                                {
                                    // Moving the cell focus to another row (the last row, or the
                                    // one before it when the last row is edited) and back makes the
                                    // grid commit the picked quantity being edited, so
                                    // LoadFromForm reads the typed value and not the old one.
                                    var otherRow = cf.rowIndex == mx.RowCount && mx.RowCount > 1 ? mx.RowCount - 1 : mx.RowCount;
                                    // With 5 rows, editing row 5 moves focus to row 4 and back;
                                    // editing row 2 moves it to row 5 and back. With a single row
                                    // the focus stays on row 1.
                                    mx.SetCellFocus(otherRow, cf.ColumnIndex);
                                    mx.SetCellFocus(cf.rowIndex, cf.ColumnIndex);
                                }
                            }
                            finally
                            {
                                // The matrix and cell-focus COM objects are released even if
                                // reading the column fails.
                                Memory.ReleaseComObject(mx, cf);
                            }
                        }
                        // Matching is case-insensitive; any other value leaves the event to
                        // bubble, so the standard save goes ahead.
                        if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_AutoReceipt").Equals("Y", System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            (pr as UIUDOBean).LoadFromForm(f, true);
                            // Only filled rows with a positive picked quantity count; if none
                            // qualify, the standard save also goes ahead.
                            if (pr.RequiredItems.Any(p => (p as ChildBeans).IsRowFilled() && p.U_PickedQty > 0))
                            {
                                // The generated lines are loaded back into the form before the
                                // result is checked, so the user sees them even when generation
                                // fails.
                                var generated = PickReceiptHelper.GeneratePickItemsForAllLines(itemEvent.CurrentForm, pr, true);
                                (pr as global::CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                                (pr as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                                // A false result cancels the click without saving.
                                if (!generated)
                                {
                                    SetBubbleEvent(false);
                                    return;
                                }

                                // When the inventory check fails, the click is cancelled and
                                // checkInventoryMax is passed with it.
                                if (!ValidateInventoryLimits(pr, out var checkInventoryMax))
                                {
                                    SetBubbleEvent(false, checkInventoryMax);
                                    return;
                                }
                                // Unlike U_AutoReceipt, this comparison is case-sensitive, so only
                                // an exact "Y" turns on the refresh.
                                var RefrMoFrm = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_RefrMoFrm").Equals("Y");
                                // The mode is read again from the form here rather than reusing
                                // the value taken at the start.
                                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                                    (pr as UDOBean).GetLastLogEntry(pr.DocEntry.ToString());
                                    // After the update, the form is put in OK mode and menu 1304
                                    // is activated.
                                    pr.Update();
                                    f.Mode = BoFormMode.fm_OK_MODE;
                                    ConnectionHolder.Application.Menus.Item("1304").Activate();
                                    if (RefrMoFrm)
                                    {
                                        try
                                        {
                                            // Each distinct base entry of lines whose base type is
                                            // 999000001 refreshes its DORBEFEN_ManufacOrd form
                                            // once. Exceptions are swallowed, so a refresh failure
                                            // cannot reach the outer handler and report an error
                                            // after the save has already succeeded.
                                            foreach (int de in pr.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", de.ToString(), ObjectTypes.otManufOrder);

                                            }
                                        }
                                        catch
                                        {
                                            // ignored
                                        }
                                    }


                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                                }
                                else
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                                    // After Add, the new DocEntry is used to open the saved
                                    // document's form.
                                    pr.Add();
                                    FormOpener.OpenDocumentForm(f, pr.DocEntry.ToString(), ObjectTypes.otPickReceipt);

                                    if (RefrMoFrm)
                                    {
                                        try
                                        {
                                            foreach (int de in pr.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", de.ToString(), ObjectTypes.otManufOrder);

                                            }
                                        }
                                        catch
                                        {
                                            // ignored
                                        }
                                    }
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AutoReceiptCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                                }
                                // The document has already been saved here, so the click is
                                // cancelled to keep the standard button from saving it a second
                                // time.
                                SetBubbleEvent(false);
                            }
                        }
                    }
                    catch (SerialNumberQuantityMissMatchException e)
                    {
                        // The click is cancelled, the message is shown, and the selector opens on
                        // the first line managed by "S" so the quantities can be corrected.
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        PickReceiptHelper.ShowSelector(f, pr, PickReceiptHelper.GetFirstLineNumManagedBy(pr, "S"));
                    }
                    catch (BatchNumberQuantityMissMatchException e)
                    {
                        // Same handling as the serial case, but the selector opens on the first
                        // line managed by "B".
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        PickReceiptHelper.ShowSelector(f, pr, PickReceiptHelper.GetFirstLineNumManagedBy(pr, "B"));
                    }
                    catch (System.Exception ex)
                    {
                        // Other errors cancel the click with their message. An inner serial or
                        // batch mismatch still opens the matching selector, and the two checks are
                        // independent.
                        SetBubbleEvent(false, ex.Message);
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        if (ex.InnerException != null)
                        {
                            if (ex.InnerException is SerialNumberQuantityMissMatchException)
                            {
                                PickReceiptHelper.ShowSelector(f, pr, PickReceiptHelper.GetFirstLineNumManagedBy(pr, "S"));
                            }
                            if (ex.InnerException is BatchNumberQuantityMissMatchException)
                            {
                                PickReceiptHelper.ShowSelector(f, pr, PickReceiptHelper.GetFirstLineNumManagedBy(pr, "B"));
                            }
                        }
                    }
                    finally
                    {
                        // Unfreezing runs on every exit path, including the early returns after a
                        // failed generation or inventory check.
                        f.Freeze(false);

                    }
                }
            }
        }
    }
}
