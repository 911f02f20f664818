/*
 * Reacts to events on pick order forms: matrix link presses, key shortcuts, validations, combo and
 * choose-from-list selections, data-selector results and the menu-driven add-mode switch. Nearly
 * every handler builds a fresh pick order document from the form, moves it to the matrix row the
 * event names (matrix rows count from 1, document lines from 0, hence Row - 1), changes fields and
 * writes the whole document back with LoadToForm. Several flows span two events: a
 * choose-from-list or combo choice opens a data selector, and OnDataSelectionAfter finishes the
 * work, keyed by the selector's Type string. The "AssgForm", "Load" and "CpyFrmTp" user data
 * sources, plus the static SubstituteRowNo map, carry state between handlers of the same form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CylaLia.Core.Composition.AddOn.Base;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;
using SubstituteTools = CylaLia.ProcessForce.API.Tools.SubstituteTools;
using static CylaLia.ProcessForce.API.Tools.SubstituteTools;
using static CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler;
using CylaLia.Core.Translations;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Documents.PickOrder.Assigner;
using CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue;
using CylaLia.ProcessForce.API.Resources.ItemDetails;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// Handles item, menu and data-selector events for forms of type DORBEFEN_PickOrder. Most handlers
    /// rebuild a pick order document from the form with LoadFromForm, change one line, and write it
    /// back with LoadToForm, so the form and the document stay in step only while that round trip
    /// completes.
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Maps a pick order form's UID to the zero-based row whose substitutes were offered in
        /// OnChooseFromListBefore, so the "CFL_Item_Code" branch of OnDataSelectionAfter knows
        /// which line to replace. Because it is static, it is shared by every open pick order form.
        /// A second lookup on the same form overwrites the earlier row.
        /// </summary>
        private static readonly Dictionary<string, int> SubstituteRowNo = new Dictionary<string, int>(1);

        public PickOrderEventHandler()
        {
            isFormResizedForInitialization = true;
            // Only items listed here trigger the document round trip in OnValidateAfter: the date
            // box and the required items matrix. Validation events on any other item are ignored
            // by that handler.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("porDatBox");
            itemsToValidate.Add("porRqIMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new global::CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        #region Event Handling

        /// <summary>
        /// Keeps the auxiliary form whose UID is stored in "AssgForm" in front. Activating the pick
        /// order form selects that form instead and cancels the activation. Any exception from
        /// finding or selecting it is swallowed, so when that form can't be reached the pick order
        /// form simply activates.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var assForm = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value;
            if (!string.IsNullOrEmpty(assForm))
            {
                try
                {
                    ConnectionHolder.Application.Forms.Item(assForm).Select();
                    SetBubbleEvent(false);
                }
                catch
                {
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The revision column opens item details for the line's item code, and the standard
            // link is cancelled.
            if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqrevCCol")
            {
                var frm = itemEvent.CurrentForm;
                var udo = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                udo.LoadFromForm(frm);
                udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                FormOpener.OpenItemDetails(udo.RequiredItems.U_ItemCode);
                SetBubbleEvent(false);
            }

            if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqIBDECol")
            {
                var frm = itemEvent.CurrentForm;
                var udo = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                udo.LoadFromForm(frm);
                // ConfigureBaseDocumentEntryColumn sets the link target from the line's base type.
                // A false return means that base type has no linked form, so the invalid-type
                // error is shown and the standard link then finds no target.
                if (!ConfigureBaseDocumentEntryColumn(frm, udo, itemEvent.Row - 1))
                    ConnectionHolder.Application.StatusBar.SetText(
                        Translation.GetTranslatedMessage("DORBEFEN_PickOrder_InvalidDocumentTypeForDisplayingError"),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            else
            {
                // For the bin allocation column, items managed by batch ("B") or serial ("S")
                // numbers get the pick order selector, and all other items get the bin allocation
                // form. That form's UID goes into "AssgForm", so OnFormActivateAfter keeps it in
                // front and OnFormCloseBefore closes it together with the pick order form. The
                // event is cancelled in both cases.
                if (itemEvent.ColUID.Equals("rqBinAlloc"))
                {
                    var udo = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    var frm = itemEvent.CurrentForm;
                    udo.LoadFromForm(frm, true);
                    udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    var type = ItemUtils.GetItemManageType(string.Empty, udo.RequiredItems.U_ItemCode);

                    if (type == "B" || type == "S")
                    {
                        PickOrderHelper.ShowSelector(itemEvent.CurrentForm, udo, itemEvent.Row - 1);
                    }
                    else
                    {
                        var frmPickOrderBinAllocation = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                        frmPickOrderBinAllocation.SetPathToFormXML(
                            "UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                        var newForm = frmPickOrderBinAllocation.LoadForm();
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value = newForm.UniqueID;

                        PickOrderBinController.FilBinAllocationForm(newForm, udo, BinManageType.None,
                            frm.UniqueID, itemEvent.Row - 1);
                    }

                    SetBubbleEvent(false);
                    return;
                }

                // For the operation column, the line's operation code is passed through
                // GetOperationCode and opened in the operation master data form. An empty code
                // opens nothing, but the standard link is still cancelled.
                if (itemEvent.ColUID == "oprCdCol")
                {
                    var udo = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    var frm = itemEvent.CurrentForm;
                    udo.LoadFromForm(frm, true);
                    udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(udo.RequiredItems.U_OprCode))
                    {
                        var code = API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty,
                            udo.RequiredItems.U_OprCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", code, ObjectTypes.Operation, false);
                    }

                    SetBubbleEvent(false);
                    return;
                }

                // For the BOM column, the bill of materials opens only when GetBomCode finds one
                // for the line's item and revision. Otherwise the event is not cancelled and the
                // standard link behaviour runs.
                if (itemEvent.ColUID == "rqIItCCol")
                {
                    var udo = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    udo.LoadFromForm(itemEvent.CurrentForm);
                    udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    var code = API.Tools.ItemUtils.Technology.GetBomCode("", udo.RequiredItems.U_ItemCode,
                        udo.RequiredItems.U_Revision);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenBillOfMaterials(udo.RequiredItems.U_ItemCode, udo.RequiredItems.U_Revision);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                else if (itemEvent.ItemUID.Equals("porRqIMtx")
                         && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    // The distribution rule column dispatches the rule selection form for this
                    // matrix row. It passes the pick order row object type so the choice can be
                    // written back into this matrix.
                    var parentForm = base.application.Forms.Item(itemEvent.FormUID);
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                        ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, parentForm, itemEvent.CurrentForm.UniqueID,
                        Objects.PickOrderDefinedRow.ToString());
                    SetBubbleEvent(false, "");
                }
            }
        }

        /// <summary>
        /// Treats the "Load" user data source as a countdown of matrix loads to suppress. While the
        /// value is positive, each load is cancelled and the value drops by one. With "2", the next
        /// two loads are blocked and the third proceeds. A value that Convert.ToInt32 can't parse
        /// throws; the exception is swallowed and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                var load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);

                if (load > 0)
                {
                    SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (global::System.Exception)
            {
            }
        }

        /// <summary>
        /// Closes the auxiliary form recorded in "AssgForm" along with the pick order form. An
        /// empty or stale UID makes the lookup throw, and the exception is swallowed so the pick
        /// order form still closes.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var selFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value.Trim();
                ConnectionHolder.Application.Forms.Item(selFormUID).Close();
            }
            catch
            {
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID != "1")
                return;

            if (itemEvent.CurrentForm.Mode != BoFormMode.fm_UPDATE_MODE &&
                itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                return;

            if (!QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_AutoIssue")
                .Equals("Y", StringComparison.CurrentCultureIgnoreCase))
                return;

            var frm = itemEvent.CurrentForm;

            var udo = Factory.UdoFactoryClass
                .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            // Clicking the planned quantity cell of the last row moves focus out of any cell still
            // being edited before LoadFromForm reads the matrix.
            var matrix = frm.Items.Item("porRqIMtx").Specific as Matrix;
            matrix.Columns.Item("rqIPlQCol").Cells.Item(matrix.RowCount)
                .Click(BoCellClickType.ct_Regular);

            try
            {
                frm.Freeze(true);
                udo.LoadFromForm(frm, true);
                // A line counts only when IsRowFilled is true and U_PickedQty is above zero. For
                // example, one line picked with 5 plus an empty trailing row is enough to take
                // over the save.
                if (udo.RequiredItems.Any(p => (p as ChildBeans).IsRowFilled() && p.U_PickedQty > 0))
                {
                    ConnectionHolder.InTransaction();

                    SetBubbleEvent(false);

                    // In update mode the document is updated and the form set to OK mode. Each
                    // open manufacturing order form that is the base of a line (base type
                    // "999000001") is refreshed, and then menu 1304 is activated. Refresh failures
                    // are swallowed, so a successful update still reports success.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreating"),
                            BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                        API.Core.Functional.UDOLogManager.GetLastLogEntry(udo as UDOBean,
                            udo.DocEntry.ToString());
                        udo.Update();
                        frm.Mode = BoFormMode.fm_OK_MODE;

                        try
                        {
                            // Distinct refreshes each referenced manufacturing order once. For
                            // lines with base entries 12, 12 and 15, only 12 and 15 are refreshed.
                            foreach (var op in udo.RequiredItems.Where(p => p.U_BaseType == "999000001")
                                .Select(p => p.U_BaseEntry).Distinct())
                            {
                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry",
                                    op.ToString(), ObjectTypes.ManufacturingOrder);
                            }
                        }
                        catch
                        {
                        }

                        ConnectionHolder.Application.Menus.Item("1304").Activate();

                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreated"),
                            BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreating"),
                            BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                        // In add mode the document is added, the form goes to OK mode and menu
                        // 1282 is activated. If that menu is disabled at this moment, a background
                        // task waits 200 ms and then activates the same menu object, outside this
                        // event.
                        udo.Add();
                        frm.Mode = BoFormMode.fm_OK_MODE;
                        var item = ConnectionHolder.Application.Menus.Item("1282");
                        if (item.Enabled)
                            ConnectionHolder.Application.Menus.Item("1282").Activate();
                        else
                        {
                            Task t = new Task(() =>
                            {
                                Thread.Sleep(200);
                                item.Activate();
                            });
                            t.Start();
                        }

                        try
                        {
                            // The same refresh of base manufacturing order forms as in the update
                            // branch, again once per distinct DocEntry and with failures ignored.
                            foreach (var op in udo.RequiredItems.Where(p => p.U_BaseType == "999000001")
                                .Select(p => p.U_BaseEntry).Distinct())
                            {
                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry",
                                    op.ToString(), ObjectTypes.ManufacturingOrder);
                            }
                        }
                        catch
                        {
                        }

                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_AutoIssueCreated"),
                            BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    }

                    ConnectionHolder.InTransaction();
                    SetBubbleEvent(false);
                }
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
            {
                // A serial or batch quantity mismatch cancels the save and shows the message. It
                // then opens the selector on the first line managed by serials ("S") or by batches
                // ("B"), so the user can complete the numbers on that line.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium,
                    BoStatusBarMessageType.smt_Error);
                PickOrderHelper.ShowSelector(frm, udo, PickOrderHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium,
                    BoStatusBarMessageType.smt_Error);
                PickOrderHelper.ShowSelector(frm, udo, PickOrderHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (global::System.Exception ex)
            {
                // Any other exception also cancels the event and shows its message. When its
                // InnerException is a serial or batch mismatch, the matching selector opens as in
                // the direct cases. Only one level of wrapping is examined.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium,
                    BoStatusBarMessageType.smt_Error);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(frm, udo,
                            PickOrderHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }

                    if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(frm, udo,
                            PickOrderHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            finally
            {
                // The form is unfrozen on every path, including when no line was picked and the
                // event was left to bubble.
                frm.Freeze(false);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // After item "1" is pressed in add mode, an empty description on the series combo's
            // selection means no usable series is shown. In that case the series, document number
            // and entry are filled again through SetPickOrderSeries.
            if (itemEvent.ItemUID == "1" &&
                form.Mode == BoFormMode.fm_ADD_MODE &&
                string.IsNullOrEmpty((form.Items.Item("porSrsCbx").Specific as ComboBox).Selected?.Description))
            {
                SetPickOrderSeries(form);
            }
        }

        /// <summary>
        /// Rebuilds the "Copy From" button so it keeps its caption and the same four choices after
        /// any selection. Values are removed at index 0 until none remain, because each removal
        /// shifts the rest down. The four keys are the ones OnComboSelectAfter accepts and the
        /// "MORCFL" branch of OnChooseFromListAfter switches on.
        /// </summary>
        private void ReloadCopyToButton(ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            btn.Caption = "Copy From";
            btn.ValidValues.Add("MOR", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMOR"));
            btn.ValidValues.Add("MORItm", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMORItems"));
            btn.ValidValues.Add("MOROpr", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMOROperation"));
            btn.ValidValues.Add("MORRW", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMORRework"));
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The chosen key is stored in "CpyFrmTp" for the "MORCFL" result handler, and the
            // hidden edit "HidCFLBtn" is pointed at the "MORCFL" list on DocEntry. The picker
            // opens only when menu 15883 is checked. Otherwise a warning asks the user to enable
            // the picker display and the event is cancelled. The button is rebuilt in every case.
            if (itemEvent.ItemUID == "CpyFrom" && itemEvent.ItemChanged)
            {
                var frm = itemEvent.CurrentForm;
                var btn = frm.Items.Item("CpyFrom").Specific as ButtonCombo;
                var btnValue = btn.Selected.Value.Trim();
                var searchbox = frm.Items.Item("HidCFLBtn").Specific as EditText;
                frm.DataSources.UserDataSources.Item("CpyFrmTp").Value = btnValue;

                if (btnValue == "MOR" || btnValue == "MORItm" || btnValue == "MOROpr" || btnValue == "MORRW")
                {
                    searchbox.ChooseFromListUID = "MORCFL";
                    searchbox.ChooseFromListAlias = "DocEntry";
                    if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        searchbox.ClickPicker();
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"),
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

                        SetBubbleEvent(false);
                    }
                }

                ReloadCopyToButton(btn);
            }

            // Changing the porStCb combo on a form in view mode switches it to update mode so the
            // change can be saved.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "porStCb" &&
                itemEvent.CurrentForm.Mode == BoFormMode.fm_VIEW_MODE)
            {
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // Choosing a series shows that series' next number, and the round trip through the
            // document then refreshes the rest of the form. With no selection the handler returns
            // at once. An empty value skips the number lookup but still does the round trip.
            if (itemEvent.ItemUID == "porSrsCbx")
            {
                var frm = itemEvent.CurrentForm;
                var combo = frm.Items.Item("porSrsCbx").Specific as ComboBox;
                if (combo.Selected == null)
                    return;

                try
                {
                    frm.Freeze(true);

                    var udo = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;

                    if (!string.IsNullOrEmpty(combo.Selected.Value))
                    {
                        var numBox = frm.Items.Item("porDNmBox").Specific as EditText;
                        var docEBox = frm.Items.Item("porDcEBox").Specific as EditText;
                        // The document number is taken from the series' NextNumber in NNM1.
                        // int.Parse throws on a non-numeric series value, and the outer catch
                        // shows it.
                        var next = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "NNM1", "NextNumber", "Series",
                            int.Parse(combo.Selected.Value));
                        numBox.Value = next.ToString();
                        // The entry box gets the DocEntry of the document created above, read
                        // before LoadFromForm fills that document from the form.
                        docEBox.Value = udo.DocEntry.ToString();
                    }

                    udo.LoadFromForm(frm, true);
                    udo.LoadToForm(frm);
                }
                catch (global::System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Ctrl+Tab (character 9) in the picked quantity column opens the batch or serial selector
        /// for that row. Clicking the unit-of-measure cell in the same row first moves focus out of
        /// the picked quantity cell. Items of manage type "N" get a warning instead, matching the
        /// message that they use neither batches nor serials.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "porRqIMtx" &&
                itemEvent.ColUID == "rqIPiQCol" &&
                itemEvent.CharPressed == 9 &&
                itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
            {
                var matrix = itemEvent.CurrentForm.Items.Item("porRqIMtx").Specific as Matrix;
                matrix.Columns.Item("rqIUoMCol").Cells.Item(itemEvent.Row)
                    .Click(BoCellClickType.ct_Regular);

                var udo = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                udo.LoadFromForm(itemEvent.CurrentForm, true);
                udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                if (ItemUtils.GetItemManageType(string.Empty, udo.RequiredItems.U_ItemCode) == "N")
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        Translation.GetTranslatedMessage("DORBEFEN_NotManagedByBatchNeitherSerials"),
                        BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                    return;
                }

                PickOrderHelper.ShowSelector(itemEvent.CurrentForm, udo, itemEvent.Row - 1);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The round trip runs only for changed items listed in itemsToValidate, and never in
            // find mode, where the form holds search criteria rather than a document. Any
            // exception is shown in the status bar and the form is unfrozen in finally.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                var frm = itemEvent.CurrentForm;
                if (frm.Mode == BoFormMode.fm_FIND_MODE)
                    return;
                var udo = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                try
                {
                    frm.Freeze(true);

                    udo.LoadFromForm(frm, true);
                    if (itemEvent.ColUID == "rqIPiQCol")
                    {
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        // Writing -1 and then the original value makes the property go through a
                        // change even when the user re-entered the same quantity.
                        // SetBinAllocations then recomputes the line's bin allocations from that
                        // quantity.
                        var tmp = udo.RequiredItems.U_PickedQty;
                        udo.RequiredItems.U_PickedQty = -1;
                        udo.RequiredItems.U_PickedQty = tmp;
                        (udo.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                    }
                    else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        // For the distribution rule column, CleanOcrCodesMatrix is applied to the
                        // edited row of the parent form.
                        var parentForm = base.application.Forms.Item(itemEvent.FormUID);
                        CleanOcrCodesMatrix(ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, parentForm);
                    }

                    // LoadToForm writes the whole document back, including anything derived from
                    // the picked quantity change.
                    udo.LoadToForm(frm);
                }
                catch (global::System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // OnFormStatusChanged branches on whether this UID is in FirstSwitchOfAddModeState.
            // Removing the entry stops a later form that reuses the UID from taking the series
            // branch, and keeps the static map from growing.
            if (Forms.Custom.PickOrder.PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
            {
                Forms.Custom.PickOrder.PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper has resize handling disabled, nothing is done. Otherwise
            // the helper sees the event first, and the layout resizer runs only for a visible
            // form.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl_Event = itemEvent.CFL_Event;
            // For "CFL_Ocr_Code", when UseMultiDimensions returns 0, the distribution rule
            // selection form replaces the standard list and the standard list is cancelled.
            if (cfl_Event.ChooseFromListUID == "CFL_Ocr_Code")
            {
                if (DistributionRules.UseMultiDimensions() == 0)
                {
                    OpenSelectDistributionRuleForm(cfl_Event.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                    SetBubbleEvent(false, "");
                }
                else
                {
                    DistributionRules.UseMultiDimensions();
                }
            }

            // The revision picker is replaced by the data selector, listing the item's revisions
            // with translated status names. An empty item code opens nothing, but the standard CFL
            // is still cancelled.
            if (cfl_Event.ChooseFromListUID == "CFL_Item_Code2") // bom revisions
            {
                var itmCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_POR1")
                    .GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                if (!string.IsNullOrEmpty(itmCode))
                {
                    DataSelectorForm.Title =
                        Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                    var revisions = new QueryManager { CommandText = QueryResourceManager.GetResurce("GetItemRevisionsWithStatuses") };
                    foreach (var status in new[] { "ACT", "BPO", "ENG", "OBS" })
                        revisions.AddParameter(status, Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatus" + status));
                    revisions.AddParameter("ItemCode", itmCode);
                    DataSelectorForm.DataTable = revisions.GetPreparedSQL();
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.GridCaptions = new string[3]
                    {
                        Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"),
                        Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"),
                        Translation.GetTranslatedMessage("DORBEFEN_IDT_Status")
                    };
                    DataSelectorForm.OpenForm(cfl_Event.ChooseFromListUID, itemEvent, true);
                }

                SetBubbleEvent(false);
            }

            // Offers substitutes for a required item in place of the standard item list. The
            // finally block cancels that list and releases the form COM object on every path,
            // including each early return. So the standard list never opens here, even when no
            // substitutes are offered.
            if (cfl_Event.ChooseFromListUID == "CFL_Item_Code")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    IPickOrder udoPO =
                        Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder) as IPickOrder;
                    udoPO.LoadFromForm(form);
                    udoPO.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                    // Once any quantity is issued the line is left as it is: no substitutes are
                    // shown and the standard list stays cancelled.
                    if (udoPO.RequiredItems.U_IssuedQty > 0)
                        return;

                    SubstituteTools.Substitute original =
                        SubstituteTools.GetOriginalItemData("", udoPO.RequiredItems.U_BaseEntry,
                            udoPO.RequiredItems.U_BaseLineNo, udoPO.RequiredItems.U_BaseRef);
                    // Substitutes need the original item of the line's base line and the item code
                    // of its base document. If either is empty, the handler returns without a
                    // message.
                    if (string.IsNullOrEmpty(original.ItemCode))
                        return;

                    var baseDocData = SubstituteTools.GetBaseDocumentData("", udoPO.RequiredItems.U_BaseEntry);
                    {
                        {
                            var itemCode = baseDocData.Item1;
                            var revisionCode = baseDocData.Item2;
                            if (string.IsNullOrEmpty(itemCode))
                                return;

                            var substitutions = SubstituteTools.GetSubstituteData("", original, itemCode, revisionCode,
                                udoPO.RequiredItems.U_BaseEntry, udoPO.RequiredItems.U_BaseLineNo,
                                udoPO.RequiredItems.U_BaseRef);
                            // With no substitute found, the message names the original item and no
                            // selector opens.
                            if (substitutions.Count == 0)
                            {
                                StatusBarTools.DisplayMessage(
                                    "DORBEFEN_PickOrder_ThereAreNoSubstitutesDefinedForThisItemOrTheyAreNoAvailableInWarehouse",
                                    original.ItemCode);
                                return;
                            }

                            // The original is appended after the substitutes so the user can
                            // choose it back. The zero-based row is stored under the form UID for
                            // the "CFL_Item_Code" branch of OnDataSelectionAfter.
                            substitutions.Add(original);
                            OpenDataSelectorForm(form, substitutions, original.WarehouseCode, cfl_Event.ChooseFromListUID,
                                itemEvent);
                            var fUID = form.UniqueID;
                            if (SubstituteRowNo.ContainsKey(fUID))
                                SubstituteRowNo[fUID] = itemEvent.Row - 1;
                            else
                                SubstituteRowNo.Add(fUID, itemEvent.Row - 1);
                        }
                    }
                }
                finally
                {
                    SetBubbleEvent(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Codes already typed into the row are applied directly through
        /// SetOcrCodesIntoUdoAndDisplayOnMatrix, and only for the required items matrix. The
        /// selection form opens when no codes were typed or they could not be applied. Errors from
        /// either path are shown in the status bar.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = base.application.Forms.Item(ParentForm);
                var sOcr = GetInsertedOcrCodesFromMatrix(itemEvent);
                bool ocrCodesFromMatrix = false;
                if (!string.IsNullOrEmpty(sOcr) && itemEvent.ItemUID.Equals("porRqIMtx"))
                {
                    ocrCodesFromMatrix = SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, frm, sOcr);
                }

                if (string.IsNullOrEmpty(sOcr) || ocrCodesFromMatrix == false)
                {
                    var sdrc = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF");
                    sdrc.LoadForm();
                    // The form loaded by the dispatcher is taken as the active form. "BaseFormDS",
                    // "BaseRowDS" and "BaseObjDS" tell it which form, which 1-based row and which
                    // object type to write the chosen rules back to.
                    var frmSDR = ConnectionHolder.Application.Forms.ActiveForm;
                    try
                    {
                        frmSDR.Freeze(true);
                        frmSDR.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                        frmSDR.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                        var ocrChanges = new List<string>();

                        var udo = Factory.UdoFactoryClass
                            .CreateDocument("", ObjectTypes.PickOrder) as IPickOrder;
                        udo.LoadFromForm(Core.Connection.ConnectionHolder.Application.Forms.Item(ParentForm));
                        frmSDR.DataSources.UserDataSources.Item("BaseObjDS").ValueEx =
                            Objects.PickOrderDefinedRow.ToString();
                        // The row's five distribution codes, U_OcrCode through U_OcrCode5 in that
                        // order, are passed to LoadDistributionRules to preset the selection form.
                        udo.RequiredItems.SetCurrentLine(row - 1);
                        ocrChanges.Add(udo.RequiredItems.U_OcrCode);
                        ocrChanges.Add(udo.RequiredItems.U_OcrCode2);
                        ocrChanges.Add(udo.RequiredItems.U_OcrCode3);
                        ocrChanges.Add(udo.RequiredItems.U_OcrCode4);
                        ocrChanges.Add(udo.RequiredItems.U_OcrCode5);
                        LoadDistributionRules(frmSDR, ocrChanges.ToArray());
                    }
                    catch (System.Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frmSDR.Freeze(false);
                        SetBubbleEvent(false, "");
                    }
                }
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }


        /// <summary>
        /// Writes the value picked in a standard choose-from-list into the matching field of one
        /// line. Most branches follow the same steps: move to the row, set one field, run
        /// LoadToForm, and switch the form to update mode unless it is adding, so the change is
        /// saved with the document. A null SelectedObjects, as when the list is closed without a
        /// choice, changes nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl_Event = itemEvent.CFL_Event;
            var form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                if (cfl_Event.SelectedObjects != null)
                {
                    var udo = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    udo.LoadFromForm(form, true);

                    // Only the first selected object (index 0) is used by the single-value
                    // branches.
                    if (cfl_Event.ChooseFromListUID == "CFL_BP_Code")
                    {
                        string value = cfl_Event.SelectedObjects.GetValue("CardCode", 0);
                        udo.RequiredItems.SetCurrentLine(cfl_Event.Row - 1);
                        udo.RequiredItems.U_BPCode = value;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFLOcrCodeC1")
                    {
                        string ocr = cfl_Event.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode = ocr;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFLOcrCodeC2")
                    {
                        string ocr = cfl_Event.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode2 = ocr;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFLOcrCodeC3")
                    {
                        string ocr = cfl_Event.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode3 = ocr;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFLOcrCodeC4")
                    {
                        string ocr = cfl_Event.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode4 = ocr;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFLOcrCodeC5")
                    {
                        string ocr = cfl_Event.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        udo.RequiredItems.U_OcrCode5 = ocr;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_Src_Whs_Code")
                    {
                        string value = cfl_Event.SelectedObjects.GetValue("WhsCode", 0);
                        udo.RequiredItems.SetCurrentLine(cfl_Event.Row - 1);
                        udo.RequiredItems.U_SrcWhsCode = value;
                        // With branches enabled, the source warehouse's branch name is also
                        // written to the line, so both fields always come from the same selection.
                        if (ItemUtils.BrancheEnabled(string.Empty))
                        {
                            (udo.RequiredItems as PickOrderRequiredItems).Branch =
                                ItemUtils.GetBranchName(string.Empty, value);
                        }

                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_Dst_Whs_Code")
                    {
                        string value = cfl_Event.SelectedObjects.GetValue("WhsCode", 0);
                        udo.RequiredItems.SetCurrentLine(cfl_Event.Row - 1);
                        udo.RequiredItems.U_DstWhsCode = value;

                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFLProjectC")
                    {
                        string value = cfl_Event.SelectedObjects.GetValue("PrjCode", 0);
                        udo.RequiredItems.SetCurrentLine(cfl_Event.Row - 1);
                        udo.RequiredItems.U_Project = value;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_Ocr_Code")
                    {
                        string ocr = cfl_Event.SelectedObjects.GetValue("OcrCode", 0);
                        udo.RequiredItems.SetCurrentLine(cfl_Event.Row - 1);
                        udo.RequiredItems.U_OcrCode = ocr;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_Acc_Code"
                             || cfl_Event.ChooseFromListUID == "CFL_Acc_Code2")
                    {
                        string value = cfl_Event.SelectedObjects.GetValue("AcctCode", 0);
                        udo.RequiredItems.SetCurrentLine(cfl_Event.Row - 1);
                        udo.RequiredItems.U_AccCode = value;
                        udo.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_Picked_Item_Code")
                    {
                        // The picked-item branch works on the saved document loaded by DocEntry
                        // rather than on the form. It uses the 1-based row kept in
                        // PickOrderForm.RequiredItemsRowNo, which the finally block resets.
                        var udo2 = Factory.UdoFactoryClass.CreateDocument(
                            string.Empty, ObjectTypes.PickOrder) as IPickOrder;

                        udo2.GetByKey(udo.DocEntry.ToString());

                        string piItemCode = cfl_Event.SelectedObjects.GetValue("ItemCode", 0);
                        string value = cfl_Event.SelectedObjects.GetValue("U_LicPlate", 0);
                        udo2.RequiredItems.SetCurrentLine(PickOrderForm.RequiredItemsRowNo - 1);
                        var plannedQty = udo2.RequiredItems.U_PlannedQty;

                        // A picked item counts as a license plate when the selected row's
                        // U_LicPlate is not empty. It is assigned with the line's planned
                        // quantity.
                        var isLp = !string.IsNullOrEmpty(value);
                        var lineNum = udo2.RequiredItems.U_LineNum;
                        var itmCode = udo2.RequiredItems.U_ItemCode;
                        PickedItem pitm = new PickedItem();
                        pitm.ItemCode = piItemCode;
                        pitm.IsLicensePlate = isLp;
                        pitm.Quantity = plannedQty;
                        // When validation fails, an error names both item codes and the form is
                        // left unchanged. When the assignment throws, its message is appended to
                        // the error, but the form is still reloaded from the saved document.
                        if (PickedItemAssigner.ValidatePickedItem("", udo2, lineNum, pitm))
                        {
                            List<int> lineNums = new List<int>();
                            lineNums.Add(lineNum);

                            List<PickedItem> pil = new List<PickedItem>();
                            pil.Add(pitm);
                            try
                            {
                                PickedItemAssigner.AssignPickedItems(udo2, lineNums, pil, true);
                            }
                            catch (Exception ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(
                                    String.Format(
                                        Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotAssignPickedItemError"),
                                        piItemCode, itmCode) + " [" + ex.Message + "]", BoMessageTime.bmt_Short,
                                    BoStatusBarMessageType.smt_Error);
                            }

                            udo2.LoadToForm(form);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                String.Format(
                                    Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotAssignPickedItemError"),
                                    piItemCode, itmCode),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    else if (cfl_Event.ChooseFromListUID == "MORCFL")
                    {
                        // "CpyFrmTp", set in OnComboSelectAfter, selects the copy mode. "MOR" and
                        // "MORRW" build the pick order at once from every selected manufacturing
                        // order, "MORRW" with Rework set. "MORItm" and "MOROpr" collect DocEntries
                        // and open a second selector that OnDataSelectionAfter finishes. Any other
                        // value does nothing.
                        var cpyFrm = form.DataSources.UserDataSources.Item("CpyFrmTp").Value.Trim();
                        var addPOFromMOR =
                            Factory.UdoFactoryClass.CreateAction(String.Empty, ActionType.CreateFromMOR) as
                                ICreatePickOrderForProductionIssueInternal;
                        int sbMaxRow;

                        switch (cpyFrm)
                        {
                            case "MORRW":
                                addPOFromMOR.Return_type = OutputType.PickOrder;
                                sbMaxRow = cfl_Event.SelectedObjects.Rows.Count;

                                for (var i = 0; i < sbMaxRow; i++)
                                {
                                    addPOFromMOR.AddMORDocEntry(cfl_Event.SelectedObjects.GetValue("DocEntry", i));
                                }

                                addPOFromMOR.Rework = true;

                                // DoAction fills the document passed by reference. The user data
                                // sources, the series (with branches) and the form are then
                                // refreshed from it in that order.
                                addPOFromMOR.DoAction(ref udo);
                                
                                (udo as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);

                                UpdateSeries(udo, form);
                                
                                udo.LoadToForm(form);
                                break;
                            case "MOR":
                                addPOFromMOR.Return_type = OutputType.PickOrder;
                                var sbMaxRow2 = cfl_Event.SelectedObjects.Rows.Count;

                                for (var i = 0; i < sbMaxRow2; i++)
                                {
                                    addPOFromMOR.AddMORDocEntry(cfl_Event.SelectedObjects.GetValue("DocEntry", i));
                                }

                                addPOFromMOR.DoAction(ref udo);

                                (udo as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);

                                UpdateSeries(udo, form);

                                udo.LoadToForm(form);
                                break;
                            case "MORItm":
                                var docentrysItems = new List<int>();
                                int sbMaxRowMorItm = cfl_Event.SelectedObjects.Rows.Count;
                                for (var i = 0; i < sbMaxRowMorItm; i++)
                                {
                                    docentrysItems.Add(cfl_Event.SelectedObjects.GetValue("DocEntry", i));

                                }

                                OpenItemsSelector(docentrysItems, itemEvent);
                                break;
                            case "MOROpr":
                                var docentrysOprs = new List<int>();
                                int sbMaxRowOpr = cfl_Event.SelectedObjects.Rows.Count;
                                for (var i = 0; i < sbMaxRowOpr; i++)
                                {
                                    docentrysOprs.Add(cfl_Event.SelectedObjects.GetValue("DocEntry", i));
                                }

                                OpenOperationsSelector(docentrysOprs, itemEvent);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Resetting RequiredItemsRowNo to -1 on every path keeps a later picked-item
                // result from reusing a stale row.
                PickOrderForm.RequiredItemsRowNo = -1;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// With branches enabled, selects the series combo value equal to the document's Series and
        /// shows its DocNum and DocEntry. If no value matches, index 0 is selected. With values
        /// "10" and "25" and Series 25, index 1 is chosen. Nothing happens when the combo is empty
        /// or branches are disabled.
        /// </summary>
        private void UpdateSeries(IPickOrder udo, Form form)
        {
            if (ItemUtils.BrancheEnabled(String.Empty))
            {
                var numBox = form.Items.Item("porDNmBox").Specific as EditText;
                var srsCombo = form.Items.Item("porSrsCbx").Specific as ComboBox;
                var docEBox = form.Items.Item("porDcEBox").Specific as EditText;
                if (srsCombo.ValidValues.Count > 0)
                {
                    var idx = 0;
                    var opSeries = udo.Series;
                    for (var i = 0; i < srsCombo.ValidValues.Count; i++)
                    {
                        if (srsCombo.ValidValues.Item(i).Value == opSeries.ToString())
                        {
                            idx = i;
                            break;
                        }
                    }

                    srsCombo.Select(idx, BoSearchKey.psk_Index);
                    numBox.Value = udo.DocNum.ToString();
                    docEBox.Value = udo.DocEntry.ToString();
                }
            }
        }

        /// <summary>
        /// Opens a multi-select list of operations of the chosen manufacturing orders. It lists
        /// only operations whose status is not 'FI' and that have an input ('I') item line of type
        /// 'IT' on MOR3 issued manually ('M'). The chosen rows return as "MOROpr" to
        /// OnDataSelectionAfter.
        /// </summary>
        private void OpenOperationsSelector(List<int> docentrys, PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;
            // {0} is the IN list of DocEntries, {1} to {3} are the texts for statuses 'ST', 'NS'
            // and 'HO', and {4} is used for any other status. The last column shows {4} when
            // summed U_Result minus summed U_ActualQty is 0 or less. Otherwise it shows {5} if no
            // POR1 line is based on those item lines and {6} if any is. Result 10 and actual 10
            // give {4}; result 10, actual 4 and one POR1 line give {6}.
            string sql =
                @"select t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",

case t0.""U_Status""
when 'ST' then '{1}'
when 'NS' then '{2}'
when 'HO' then '{3}'
else '{4}' end,
t0.""U_OprSequence"" ,

case 
 
when sum(t4.""U_Result"") -sum(t4.""U_ActualQty"")<=0 then '{4}' else 
case 
sum(case isnull(t5.""DocEntry"",0) when  0 then 0 else 1 end ) when 0 then '{5}'else '{6}' end
end 
from ""@DORBEFEN_MOR12"" T0 
inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
inner join ""@DORBEFEN_OOPR"" t2 on t0.""U_OprCode""=t2.""U_OprCode""
inner join ""@DORBEFEN_MOR14"" t3 on t0.""DocEntry""=t3.""DocEntry"" and t0.""U_OprCode""=t3.""U_OprCode"" and t3.""U_Direction""='I' and t0.""U_RtgOprCode""=t3.""U_RtgOprCode""
inner join ""@DORBEFEN_MOR3"" t4 on t0.""DocEntry""=t4.""DocEntry"" and t3.""U_ItemType""='IT' and t3.""U_BaseLine""=t4.""U_LineNum"" and t3.""U_ItemCode""=t4.""U_ItemCode""
left outer join ""@DORBEFEN_POR1"" t5 on t4.""DocEntry""=t5.""U_BaseEntry"" and T5.""U_BaseLineNo""=t4.""U_LineNum"" and t5.""U_BaseRef""='IT'
where t0.""U_Status""<>'FI' and t4.""U_IssueType""='M'  and t0.""DocEntry"" in ({0})
group by t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",t0.""U_Status"",t0.""U_OprSequence""   ";
            if (ConnectionHolder.DbType == DatabaseType.HANA)
            {
                // HANA has no isnull function, so the query uses ifnull there.
                sql = sql.Replace("isnull", "ifnull");
            }

            DataSelectorForm.FormUid = itemevent.FormUID;
            DataSelectorForm.DataTable = String.Format(sql, API.Tools.SqlQueryManager.GenerateSqlInStatment(docentrys),
                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"),
                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"),
                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"),
                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"),
                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatNP"),
                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatP"),
                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatC"));
            DataSelectorForm.Title =
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OperationsTitle");
            DataSelectorForm.InfoMessage = string.Empty;
            DataSelectorForm.GridCaptions = new string[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                "DocEntry",
                "U_LineNum",
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprCode"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprName"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Status"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprStatus")
            };
            // DocEntry and U_LineNum are hidden but stay in the rows, because OnDataSelectionAfter
            // reads both. The eight flags line up with the eight captions.
            DataSelectorForm.GridVisibles = new bool[]
                {true, false, false, true, true, true, true, true};

            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.AutoCallWhenOneResult = false;
            DataSelectorForm.OpenForm("MOROpr", itemevent, true);
        }

        /// <summary>
        /// Opens a multi-select list of the manually issued ('M') item lines of the chosen
        /// manufacturing orders, with item names from OITM. The chosen rows return as "MORItm" to
        /// OnDataSelectionAfter, which again reads the hidden DocEntry and U_LineNum columns.
        /// </summary>
        private void OpenItemsSelector(List<int> docentrys, PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;
            string sql =
                @"select t1.""DocNum"",t0.""DocEntry"",T0.""U_LineNum"",t0.""U_ItemCode"", t2.""ItemName"", t0.""U_Result"",t0.""U_ActualQty"", t0.""U_Sequence"" ,t0.""U_WhsCode"" from ""@DORBEFEN_MOR3"" t0
                                inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
                                inner join OITM  t2 on t0.""U_ItemCode""=t2.""ItemCode""
                                where  t0.""U_IssueType""='M' and t0.""DocEntry"" in ({0})";
            DataSelectorForm.FormUid = itemevent.FormUID;
            DataSelectorForm.DataTable =
                String.Format(sql, API.Tools.SqlQueryManager.GenerateSqlInStatment(docentrys));
            DataSelectorForm.Title =
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_itemsTitle");
            DataSelectorForm.InfoMessage = string.Empty;
            DataSelectorForm.GridCaptions = new string[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                "DocEntry",
                "U_LineNum",
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemCode"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemName"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Qty"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ActQty"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"),
                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_WhsCode")
            };
            DataSelectorForm.GridVisibles = new bool[]
                {true, false, false, true, true, true, true, true, true};

            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.AutoCallWhenOneResult = false;
            DataSelectorForm.OpenForm("MORItm", itemevent, true);
        }

        /// <summary>
        /// Finishes the flows started by the selectors. evargs.Type is the id each caller passed to
        /// DataSelectorForm.OpenForm, and evargs.Values holds the chosen rows keyed by column name.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, global::CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            if (evargs.Type == "CFL_Item_Code2") // bom revisions
            {
                var udo = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                var frm = ConnectionHolder.Application.Forms.Item(FormUID);
                udo.LoadFromForm(frm, true);
                udo.RequiredItems.SetCurrentLine(evargs.Row - 1);
                // With nothing selected, the handler returns before touching the row.
                if (evargs.Values.Count == 0)
                    return;
                if (frm.Mode == BoFormMode.fm_OK_MODE)
                {
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                // Only the first selected row's U_Code is used. A form in OK mode is first moved
                // to update mode so the new revision can be saved.
                String revCode = evargs.Values.First().Value["U_Code"].ToString();

                udo.RequiredItems.U_Revision = revCode;

                udo.LoadToForm(frm);
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }

            if (evargs.Type == "MORItm")
            {
                var addPOFromMOR =
                    Factory.UdoFactoryClass.CreateAction(String.Empty, ActionType.CreateFromMOR) as
                        ICreatePickOrderForProductionIssueInternal;
                var udo = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                var frm = ConnectionHolder.Application.Forms.Item(FormUID);
                udo.LoadFromForm(frm, true);

                Dictionary<int, List<int>> docentrysItems = new Dictionary<int, List<int>>();


                // Groups the chosen item lines by manufacturing order, adding each DocEntry to the
                // action once. Selections (5,1), (5,3) and (7,2) give {5:[1,3], 7:[2]}, and
                // AddMORDocEntry is called for 5 and then 7.
                foreach (var val in evargs.Values)
                {
                    
                    var docentry = (int) val.Value["DocEntry"];
                    if (!docentrysItems.ContainsKey(docentry))
                    {
                        docentrysItems.Add(docentry, new List<int>());
                        addPOFromMOR.AddMORDocEntry(docentry);
                    }
                    
                    docentrysItems[docentry].Add((int) val.Value["U_LineNum"]);
                }

                addPOFromMOR.DoAction(ref udo, docentrysItems);
                (udo as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(frm);

                UpdateSeries(udo, frm);

                udo.LoadToForm(frm);
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }

            if (evargs.Type == "MOROpr")
            {
                var addPOFromMOR =
                    Factory.UdoFactoryClass.CreateAction(String.Empty, ActionType.CreateFromMOR) as
                        ICreatePickOrderForProductionIssueInternal;
                var udo = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                var frm = ConnectionHolder.Application.Forms.Item(FormUID);
                udo.LoadFromForm(frm, true);

                Dictionary<int, List<int>> docentrysOpr1ds = new Dictionary<int, List<int>>();
                // Chosen operation lines are grouped by manufacturing order first, and each group
                // is then turned into the item lines issued for those operations.
                foreach (var val in evargs.Values)
                {
                    var docentry = (int) val.Value["DocEntry"];
                    if (!docentrysOpr1ds.ContainsKey(docentry))
                    {
                        docentrysOpr1ds.Add(docentry, new List<int>());
                    }

                    docentrysOpr1ds[docentry].Add((int) val.Value["U_LineNum"]);
                }

                Dictionary<int, List<int>> docentrysOpr2ds = new Dictionary<int, List<int>>();
                foreach (var val in docentrysOpr1ds)
                {
                    using (var rs = PickAndPackQueries.GetIssueItemsFromOperations("",val.Key, val.Value))
                    {
                        // An order whose operations yield no item lines is skipped: it is neither
                        // added to the action nor to the map passed to DoAction. Each kept order
                        // contributes the U_LineNum of every returned record, read in order with
                        // MoveNext.
                        if (rs.RecordCount == 0)
                            continue;
                        var lst = new List<int>();
                        docentrysOpr2ds.Add(val.Key, lst);
                        addPOFromMOR.AddMORDocEntry(val.Key);
                        for (int i = 0; i < rs.RecordCount; i++)
                        {
                            lst.Add(rs.Fields.Item("U_LineNum").Value);
                            rs.MoveNext();
                        }
                    }
                }

                addPOFromMOR.DoAction(ref udo, docentrysOpr2ds);

                (udo as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(frm);

                UpdateSeries(udo, frm);
                
                udo.LoadToForm(frm);
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }

            if (evargs.Type == "CFL_Item_Code")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUID);
                try
                {
                    // Returns without change when no row was remembered for this form, nothing was
                    // selected, or the first value is null. The finally block still unfreezes and
                    // releases the form.
                    if (!SubstituteRowNo.ContainsKey(FormUID)
                        || evargs.Values.Count == 0
                        || evargs.Values.Values.FirstOrDefault() == null)
                        return;
                    var substitutes = evargs.Values;

                    form.Freeze(true);
                    var hasDataBeenAdded = false;
                    var substitutionNumber = 0;

                    var baseRowNo = SubstituteRowNo[FormUID];

                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    udo.LoadFromForm(form, true);
                    udo.RequiredItems.SetCurrentLine(baseRowNo);

                    // substitutionNumber counts every selected entry, skipped duplicates included.
                    // So the base row is replaced only when the first selection is accepted, and
                    // every other accepted selection becomes a new line. With A and B chosen, the
                    // base row becomes A and B is added. If A is already on the document, it is
                    // skipped with a warning, B is added and the base row keeps its item.
                    foreach (var substitution in substitutes.Values)
                    {
                        substitutionNumber++;
                        var substituteCode = substitution["SubCode"].ToString();
                        var revisionCode = substitution["SubRevCode"].ToString();

                        // The duplicate check compares item code and revision with every line,
                        // ignoring case.
                        if (udo.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_Revision.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            continue;
                        }

                        // ReqQty is parsed with the invariant culture, which lines up with the
                        // value OpenDataSelectorForm wrote into the "Sub" table.
                        var plannedQty = Convert.ToDouble(substitution["ReqQty"], CultureInfo.InvariantCulture);

                        if (substitutionNumber == 1)
                        {
                            udo.RequiredItems.U_ItemCode = substituteCode;
                            udo.RequiredItems.U_Revision = revisionCode;
                            udo.RequiredItems.U_PlannedQty = plannedQty;
                        }
                        else
                        {
                            AddSubstituteLine(udo, baseRowNo, substituteCode, revisionCode, plannedQty);
                        }

                        hasDataBeenAdded = true;
                    }

                    if (hasDataBeenAdded)
                    {
                        udo.LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }

            if (evargs.Type == "NewSubstLine")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUID);
                // The base row is the first selected matrix row. GetNextSelectedRow returns a
                // value below 1 when nothing is selected, and the handler then returns.
                var activeMatrixRowNo = (form.Items.Item("porRqIMtx").Specific as SAPbouiCOM.Matrix).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                try
                {
                    var substitutes = evargs.Values;

                    if (evargs == null || substitutes == null || substitutes.Count == 0 || activeMatrixRowNo < 1)
                        return;

                    form.Freeze(true);
                    var hasDataBeenAdded = false;
                    var baseRowNo = activeMatrixRowNo - 1;

                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    udo.LoadFromForm(form, true);
                    udo.RequiredItems.SetCurrentLine(baseRowNo);

                    // Unlike the "CFL_Item_Code" branch, every accepted selection here becomes a
                    // new line and the base row keeps its own item.
                    foreach (var substitution in substitutes.Values)
                    {
                        var substituteCode = substitution["SubCode"].ToString();
                        var revisionCode = substitution["SubRevCode"].ToString();

                        if (udo.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_Revision.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            continue;
                        }

                        var plannedQty = Convert.ToDouble(substitution["ReqQty"], CultureInfo.InvariantCulture);

                        AddSubstituteLine(udo, baseRowNo, substituteCode, revisionCode, plannedQty);

                        hasDataBeenAdded = true;
                    }

                    if (hasDataBeenAdded)
                    {
                        udo.LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Appends a line for a substitute item that inherits the base row's base references,
        /// warehouse, account, distribution codes, project, business partner and operation. Its
        /// item, revision and planned quantity come from the substitute.
        /// </summary>
        private void AddSubstituteLine(IPickOrder udo, int baseItemRowIndex, string substituteItemCode, string substituteItemRevision, double plannedQty)
        {
            udo.RequiredItems.SetCurrentLine(baseItemRowIndex);

            var baseLineNo = udo.RequiredItems.U_BaseLineNo;
            var baseEntry = udo.RequiredItems.U_BaseEntry;
            var itemCode = udo.RequiredItems.U_ItemCode;
            var revision = udo.RequiredItems.U_Revision;
            var srcWhsCode = udo.RequiredItems.U_SrcWhsCode;
            var plannedQuantity = udo.RequiredItems.U_PlannedQty;
            var accCode = udo.RequiredItems.U_AccCode;
            var ocrCode = udo.RequiredItems.U_OcrCode;
            var ocr2 = udo.RequiredItems.U_OcrCode2;
            var ocr3 = udo.RequiredItems.U_OcrCode3;
            var ocr4 = udo.RequiredItems.U_OcrCode4;
            var ocr5 = udo.RequiredItems.U_OcrCode5;
            var project = udo.RequiredItems.U_Project;
            var businessPartner = udo.RequiredItems.U_BPCode;
            var operationCode = (udo.RequiredItems as PickOrderRequiredItems).U_OprCode;

            // The last line is reused when it is still empty; otherwise a new line is added first.
            udo.RequiredItems.SetCurrentLine(udo.RequiredItems.Count - 1);
            if ((udo.RequiredItems as PickOrderRequiredItems).IsRowFilled())
            {
                udo.RequiredItems.Add();
            }
            // Document type "60", base reference "IT" and base type "999000001" are set on every
            // substitute line, whatever the base row holds.
            udo.RequiredItems.U_DocType = "60";
            udo.RequiredItems.U_BaseLineNo = baseLineNo;
            udo.RequiredItems.U_BaseEntry = baseEntry;
            udo.RequiredItems.U_BaseRef = "IT";
            udo.RequiredItems.U_BaseType = "999000001";
            udo.RequiredItems.U_ItemCode = itemCode;
            udo.RequiredItems.U_Revision = revision;
            udo.RequiredItems.U_SrcWhsCode = srcWhsCode;
            udo.RequiredItems.U_PlannedQty = plannedQuantity;
            udo.RequiredItems.U_AccCode = accCode;
            udo.RequiredItems.U_OcrCode = ocrCode;
            udo.RequiredItems.U_OcrCode2 = ocr2;
            udo.RequiredItems.U_OcrCode3 = ocr3;
            udo.RequiredItems.U_OcrCode4 = ocr4;
            udo.RequiredItems.U_OcrCode5 = ocr5;
            udo.RequiredItems.U_Project = project;
            udo.RequiredItems.U_BPCode = businessPartner;
            (udo.RequiredItems as PickOrderRequiredItems).U_OprCode = operationCode;

            // The substitute's values replace the item, revision and planned quantity copied from
            // the base row just above.
            udo.RequiredItems.U_ItemCode = substituteItemCode;
            udo.RequiredItems.U_Revision = substituteItemRevision;
            udo.RequiredItems.U_PlannedQty = plannedQty;
            // Add leaves a new empty line at the end, and the next call's IsRowFilled check reuses
            // it.
            udo.RequiredItems.Add();
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            string formId = menuEvent.CurrentForm.UniqueID;

            // On menu 1282, a form not yet in FirstSwitchOfAddModeState only gets a round trip
            // through the document. A form listed there gets its series, number and entry filled
            // by SetPickOrderSeries. Round-trip errors are shown in the status bar.
            if (menuEvent.MenuUID == "1282"
                && !PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(formId))
            {
                var frm = menuEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);

                    var udo = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    udo.LoadFromForm(frm);
                    udo.LoadToForm(frm);
                }
                catch (global::System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            else if (menuEvent.MenuUID == "1282"
                     && PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(formId))
            {
                var form = menuEvent.CurrentForm;
                SetPickOrderSeries(form);
            }
        }

        #endregion

        #region Overriden methods

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose type is "DORBEFEN_PickOrder" are handled.
            return itemEvent.FormTypeEx == "DORBEFEN_PickOrder";
        }

        #endregion

        #region Private methods

        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo("UI/Forms/Custom/PickOrder/DORBEFEN_PickOrderForm.xml");
        }

        /// <summary>
        /// Refills the form's "Sub" data table with one row per substitute and shows it in a
        /// multi-select data selector. The column names "SubCode", "SubRevCode" and "ReqQty" are
        /// the keys OnDataSelectionAfter reads back. The in-stock caption includes the warehouse
        /// code.
        /// </summary>
        private void OpenDataSelectorForm(Form form, List<SubstituteTools.Substitute> substitutes, string whsCode, string cflId, PItemEvent itemEvent)
        {
            DataTable dataTable = form.DataSources.DataTables.Item("Sub");
            DataRows rows = dataTable.Rows;
            rows.Clear();
            foreach (var substitute in substitutes)
            {
                // Each loop adds one row and writes into the row just added, at index Count - 1.
                rows.Add(1);
                int index = rows.Count - 1;
                dataTable.SetValue("SubCode", index, substitute.ItemCode);
                dataTable.SetValue("SubRevCode", index, substitute.RevisionCode);
                dataTable.SetValue("Type", index, substitute.Type);
                dataTable.SetValue("Ratio", index, substitute.Ratio);
                dataTable.SetValue("InStock", index, substitute.InStock);
                dataTable.SetValue("ReqQty", index, substitute.RequiredQuantity);
            }

            DataSelectorForm.DataTable = dataTable;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.InfoMessage = "";
            DataSelectorForm.FormUid = form.UniqueID;
            DataSelectorForm.Title =
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");
            DataSelectorForm.GridCaptions = new string[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty")
            };

            DataSelectorForm.OpenForm(cflId, itemEvent, true);
        }

        /// <summary>
        /// Points the base-document link column at the form for the line's base type. A false
        /// return means the type has no linked form. A missing base type or an entry of 0 or less
        /// shows its own error and returns true, so the caller does not add a second message.
        /// </summary>
        private bool ConfigureBaseDocumentEntryColumn(Form form, IPickOrder udo, int rowNo)
        {
            var toDisplay = true;
            udo.RequiredItems.SetCurrentLine(rowNo);

            if (string.IsNullOrEmpty(udo.RequiredItems.U_BaseType))
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NoBaseDocumentTypeDefinedError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return true;
            }

            if (udo.RequiredItems.U_BaseEntry <= 0)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NoBaseDocumentEntryGivenError"),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return true;
            }


            var obj = (form.Items.Item("porRqIMtx").Specific as Matrix).Columns.Item("rqIBDECol")
                .ExtendedObject as LinkedButton;
            // Types mapped to a standard linked object keep the link and return true. For example,
            // "13" uses lf_Invoice with type "13". Types mapped to lf_None and "-1", such as
            // "203", return false.
            switch (udo.RequiredItems.U_BaseType)
            {
                case "16":
                    obj.LinkedObject = BoLinkedObject.lf_DeliveryNotesReturns;
                    obj.LinkedObjectType = "16";
                    break;
                case "203":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "15":
                    obj.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                    obj.LinkedObjectType = "15";
                    break;
                case "13":
                    obj.LinkedObject = BoLinkedObject.lf_Invoice;
                    obj.LinkedObjectType = "13";
                    break;
                case "165":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "166":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "14":
                    obj.LinkedObject = BoLinkedObject.lf_InvoiceCreditMemo;
                    obj.LinkedObjectType = "14";
                    break;
                case "20":
                    obj.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                    obj.LinkedObjectType = "20";
                    break;
                case "21":
                    obj.LinkedObject = BoLinkedObject.lf_GoodsReturns;
                    obj.LinkedObjectType = "21";
                    break;
                case "204":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "18":
                    obj.LinkedObject = BoLinkedObject.lf_PurchaseInvoice;
                    obj.LinkedObjectType = "18";
                    break;
                case "163":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "164":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "19":
                    obj.LinkedObject = BoLinkedObject.lf_PurchaseInvoiceCreditMemo;
                    obj.LinkedObjectType = "19";
                    break;
                case "69":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "24":
                    obj.LinkedObject = BoLinkedObject.lf_Receipt;
                    obj.LinkedObjectType = "24";
                    break;
                case "25":
                    obj.LinkedObject = BoLinkedObject.lf_Deposit;
                    obj.LinkedObjectType = "25";
                    break;
                case "46":
                    obj.LinkedObject = BoLinkedObject.lf_VendorPayment;
                    obj.LinkedObjectType = "46";
                    break;
                case "57":
                    obj.LinkedObject = BoLinkedObject.lf_CheckForPayment;
                    obj.LinkedObjectType = "57";
                    break;
                case "76":
                    obj.LinkedObject = BoLinkedObject.lf_PredatedDeposit;
                    obj.LinkedObjectType = "76";
                    break;
                case "30":
                    obj.LinkedObject = BoLinkedObject.lf_JournalPosting;
                    obj.LinkedObjectType = "30";
                    break;
                case "58":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
                case "59":
                    obj.LinkedObject = BoLinkedObject.lf_GoodsReceipt;
                    obj.LinkedObjectType = "59";
                    break;
                case "60":
                    obj.LinkedObject = BoLinkedObject.lf_GoodsIssue;
                    obj.LinkedObjectType = "60";
                    break;
                case "68":
                    obj.LinkedObject = BoLinkedObject.lf_WorkInstructions;
                    obj.LinkedObjectType = "68";
                    break;
                case "162":
                    obj.LinkedObject = BoLinkedObject.lf_StockRevaluation;
                    obj.LinkedObjectType = "162";
                    break;
                case "202":
                    obj.LinkedObject = BoLinkedObject.lf_ProductionOrder;
                    obj.LinkedObjectType = "202";
                    break;
                // These two base types open the add-on's own document forms by entry, cancel the
                // standard link and still return true.
                case "999000001":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    SetBubbleEvent(false);
                    FormOpener.OpenDocumentForm("DORBEFEN_6", udo.RequiredItems.U_BaseEntry.ToString(),
                        ObjectTypes.ManufacturingOrder);
                    break;
                case "999000002":
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    SetBubbleEvent(false);
                    FormOpener.OpenDocumentForm("DORBEFEN_24", udo.RequiredItems.U_BaseEntry.ToString(),
                        ObjectTypes.PickOrder);
                    break;
                // Any base type not listed is treated as having no linked form and returns false.
                default:
                    obj.LinkedObject = BoLinkedObject.lf_None;
                    obj.LinkedObjectType = "-1";
                    toDisplay = false;
                    break;
            }

            return toDisplay;
        }

        /// <summary>
        /// Loads the add-mode series for pick orders and selects the default series from
        /// PickOrderHelper.GetDefaultSeries, or index 0 when no value matches. It then shows that
        /// series' next number and the next DocEntry. With no series at all, the user is told and
        /// the form is closed.
        /// </summary>
        private void SetPickOrderSeries(Form form)
        {
            try
            {
                form.Freeze(true);
                var series = form.Items.Item("porSrsCbx").Specific as ComboBox;
                var numBox = form.Items.Item("porDNmBox").Specific as EditText;
                var docEBox = form.Items.Item("porDcEBox").Specific as EditText;

                series.ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_Add);
                if (series.ValidValues.Count > 0)
                {
                    var idx = 0;
                    var isWsSeries = PickOrderHelper.GetDefaultSeries();
                    for (var i = 0; i < series.ValidValues.Count; i++)
                    {
                        // Series values are strings, so the default series number is compared
                        // through ToString. For values "3" and "7" with a default of 7, index 1 is
                        // selected.
                        if (series.ValidValues.Item(i).Value == isWsSeries.ToString())
                        {
                            idx = i;
                            break;
                        }
                    }

                    series.Select(idx, BoSearchKey.psk_Index);
                    numBox.Value =
                        PickOrderHelper.GetNextNumber(Convert.ToInt32(series.Selected.Value))
                            .ToString();
                    docEBox.Value = PickOrderHelper.GetNextDocEntry("").ToString();
                }
                else
                {
                    ConnectionHolder.Application.MessageBox(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_PickOrder_NoSeriesAreAvailableError"), 1, "OK", "", "");
                    form.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new exception with a loading message, keeping the
                // original as its inner exception. The finally block still unfreezes the form.
                throw new System.Exception("An error occurred while the Pick Order form was loading.", ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion
    }
}
