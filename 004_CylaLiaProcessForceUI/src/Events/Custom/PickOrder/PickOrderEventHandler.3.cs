/*
 * Runs custom auto-issue handling for the pick order form's button "1". Before the click is
 * processed, OnClickBefore checks the configured auto-issue flag. If it is set, it reads the form
 * into a pick order document and saves that document itself through Add or Update, stopping the
 * form's own handling of the click. It can also refresh linked order forms and reports serial or
 * batch quantity mismatches by opening a selector. After the button is pressed in add mode,
 * OnItemPressedAfter fills the series if none is selected.
 */
using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Threading.Tasks;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Functional;

using BoFormMode = SAPbouiCOM.BoFormMode;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs only for item "1" in add or update mode, and only when the auto-issue flag in the
        /// config table is "Y". In any other case the click passes through untouched.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var form = itemEvent.CurrentForm;
                if (form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // The flag is compared ignoring case, so "y" and "Y" both turn auto-issue on.
                    var allowAutoIssue = QueryManager.ExecuteSimpleQuery<string>(string.Empty,
                        "@DORBEFEN_CONFIG","U_AutoIssue")
                        .Equals("Y", StringComparison  .CurrentCultureIgnoreCase);
                    if (allowAutoIssue)
                    {
                        // A fresh pick order document is created here and then filled from the
                        // form. It is not loaded from the database.
                        IPickOrder _pickorder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                        SAPbouiCOM.Matrix m = form.Items.Item("porRqIMtx").Specific;
                        // Clicks the picked quantity cell of the matrix's last row before the form
                        // is read into the document.
                        m.Columns.Item("rqIPlQCol").Cells.Item(m.RowCount).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                        bool EnableManufOrderRefresh;
                        try
                        {
                            // Freezing stops redraws while the document is read and saved. The
                            // finally block always unfreezes the form, including when an exception
                            // is thrown.
                            form.Freeze(true);

                            (_pickorder as UIUDOBean).LoadFromForm(form,true);

                            // Auto-issue goes ahead only if at least one filled required-item row
                            // has a picked quantity above zero. For example, rows picked at 0 and
                            // 5 qualify, but rows all at 0 do not. In that case nothing is saved
                            // here, the bubble event stays on, and the form handles the click
                            // normally.
                            if (_pickorder.RequiredItems.Any(p => (p as ChildBeans).IsRowFilled() && p.U_PickedQty > 0))
                            {
                                // Unlike the auto-issue flag, this comparison is case-sensitive,
                                // so only an exact "Y" turns on the refresh of linked orders.
                                EnableManufOrderRefresh = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_RefrMoFrm").Equals("Y");
                                ConnectionHolder.InTransaction("");
                                // Turning off the bubble event stops the form's own handling of
                                // button "1". The document is saved by this code instead.
                                SetBubbleEvent(false);
                                // An update-mode form is saved with Update. Any other mode
                                // reaching this point, which can only be add mode, is saved with
                                // Add.
                                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                                    (_pickorder as UDOBean).GetLastLogEntry(_pickorder.DocEntry.ToString());
                                    _pickorder.Update();
                                    // Setting the form to OK mode after the save marks its
                                    // contents as matching the saved document.
                                    form.Mode = BoFormMode.fm_OK_MODE;

                                    if (EnableManufOrderRefresh)
                                    {
                                        try
                                        {
                                            // Each distinct base entry is refreshed once, even
                                            // when several rows share it. Rows with base type
                                            // "999000001" refresh manufacturing order forms and
                                            // rows with "999000004" refresh main order forms.
                                            foreach (var childID in _pickorder.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", childID.ToString(), ObjectTypes.ManufOrder);
                                            }
                                            foreach (var childID in _pickorder.RequiredItems.Where(p => p.U_BaseType == "999000004").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", childID.ToString(), ObjectTypes.MainOrder);
                                            }
                                        }
                                        catch { }
                                    }
                                    // After an update, menu "1304" is activated once the form is
                                    // in OK mode.
                                    ConnectionHolder.Application.Menus.Item("1304").Activate();
                                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                                }
                                else
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                                    _pickorder.Add();
                                    form.Mode = BoFormMode.fm_OK_MODE;
                                    // After an add, menu "1282" is activated at once if it is
                                    // enabled.
                                    var menuItem = ConnectionHolder.Application.Menus.Item("1282");
                                    if (menuItem.Enabled)
                                    {
                                        ConnectionHolder.Application.Menus.Item("1282").Activate();
                                    }
                                    else
                                    {
                                        // If the menu is disabled, a background task waits 200 ms
                                        // and then activates it, without checking Enabled again.
                                        new Task(() =>
                                        {
                                            System.Threading.Thread.Sleep(200);
                                            menuItem.Activate();
                                        }).Start();
                                    }

                                    if (EnableManufOrderRefresh)
                                    {
                                        try
                                        {
                                            // This is the same refresh as in the update branch,
                                            // run after an add.
                                            foreach (var childID in _pickorder.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", childID.ToString(), ObjectTypes.ManufOrder);
                                            }
                                            foreach (var childID in _pickorder.RequiredItems.Where(p => p.U_BaseType == "999000004").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", childID.ToString(), ObjectTypes.MainOrder);
                                            }
                                        }
                                        catch { }
                                    }
                                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                                }
                                // After either save path, the connection holder's InTransaction is
                                // called with an empty string and the bubble event is turned off
                                // again.
                                ConnectionHolder.InTransaction("");
                                SetBubbleEvent(false);

                            }


                        }
                        catch (SerialNumberQuantityMissMatchException ex)
                        {
                            // A serial mismatch stops the default handling, shows the message, and
                            // opens the selector at the first serial-managed line ("S").
                            SetBubbleEvent(false);
                            ConnectionHolder.Application.StatusBar.SetText(
                                 ex.Message,
                                BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            PickOrderHelper.ShowSelector(form, _pickorder, PickOrderHelper.GetFirstLineNumManagedBy(_pickorder, "S"));
                        }
                        catch (BatchNumberQuantityMissMatchException ex)
                        {
                            // A batch mismatch does the same, but opens the selector at the first
                            // batch-managed line ("B").
                            SetBubbleEvent(false);
                            ConnectionHolder.Application.StatusBar.SetText(
                                 ex.Message,
                                BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            PickOrderHelper.ShowSelector(form, _pickorder, PickOrderHelper.GetFirstLineNumManagedBy(_pickorder, "B"));
                        }
                        
                        catch (Exception ex)
                        {
                            // Any other failure also stops the default handling and shows its
                            // message on the status bar.
                            SetBubbleEvent(false);
                            ConnectionHolder.Application.StatusBar.SetText(
                                 ex.Message,
                                BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            // A mismatch exception wrapped inside another exception still opens
                            // the matching selector, chosen by the type of the inner exception.
                            if (ex.InnerException != null)
                            {
                                if (ex.InnerException is SerialNumberQuantityMissMatchException)
                                {
                                    PickOrderHelper.ShowSelector(form, _pickorder, PickOrderHelper.GetFirstLineNumManagedBy(_pickorder, "S"));
                                }
                                if (ex.InnerException is BatchNumberQuantityMissMatchException)
                                {
                                    PickOrderHelper.ShowSelector(form, _pickorder, PickOrderHelper.GetFirstLineNumManagedBy(_pickorder, "B"));
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// After button "1" is pressed in add mode, the series is set only if the series combobox
        /// has no selection or the selection's description is empty.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_ADD_MODE)
            {
                var combobox = form.Items.Item("porSrsCbx").Specific as ComboBox;
                if (combobox.Selected == null || string.IsNullOrEmpty(combobox.Selected.Description))
                {
                    SetPickOrderSeries(form);
                }
            }
        }
    }
}
