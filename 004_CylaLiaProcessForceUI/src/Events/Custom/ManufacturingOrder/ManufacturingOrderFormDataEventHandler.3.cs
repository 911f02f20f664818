/*
 * Handles the data events of the manufacturing order form: before an add or update it builds an
 * order object from the form and runs checks, and after an add or update it hands that object its
 * result and resets the form's user data sources and temporary relation data. Before-add and
 * before-update cancel the event with SetBubbleEvent(false, ...) and unfreeze the form on any
 * failure: scrap lines with a rejected issue type, a refused phantom explosion, a failed
 * write-back or an exception. The udo property is shared state, so each after-handler works on the
 * object its matching before-handler created. Update-before also stores the form in the form
 * field, which update-after and the rescheduling check read. Load-after refreshes status-dependent
 * controls and decides, row by row, which cells of one Items matrix column can be edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Queries.Query;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;

using SAPbouiCOM;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderFormDataEventHandler : ApplicationDataEvent
    {
       
        /// <summary>
        /// Creates a manufacturing order document on first read if none is held; each
        /// before-handler replaces it with a fresh document, so the after-handlers see the object
        /// built in the matching before-handler.
        /// </summary>
        private IManufacturingOrder udo { 
            get 
            { 
                if (_udo == null)
                { _udo  = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder; }
                return _udo;
            }
            set { _udo = value; }
        }
        /// <summary>
        /// Registers, for each line matrix, the tab button and pane level that show it;
        /// HandleEdoFormulaException uses these to bring a matrix into view. The levels match
        /// SwitchPanel, for example "Scraps" to tab_3 and pane 4.
        /// </summary>
        public ManufacturingOrderFormDataEventHandler()
            : base()
        {
            MtxInfo = new MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_2", 3);
            MtxInfo.AddInformation("CoProducts", "tab_0", 1);
            MtxInfo.AddInformation("Scraps", "tab_3", 4);
            MtxInfo.AddInformation("Phantoms", "tab_1", 2);
        }


        /// <summary>
        /// Validates a new order before it is added: it loads the form into a fresh udo, rejects
        /// bad scrap lines, offers to explode phantoms, and then writes the object back to the
        /// form. Any failure cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // A non-empty result is the item code of the first offending scrap line and is
                // shown in the cancel message.
                string itemCode = CheckIfInvalidIssueTypeAndReturnItemCode(udo);
                if (!string.IsNullOrEmpty(itemCode))
                {
                    SetBubbleEvent(false,
                        $"{Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE")} [Item Number:{itemCode}]");
                    // Every early exit unfreezes the form so the user is not left with a frozen
                    // screen.
                    frm.Freeze(false);
                    return;
                }

                // Button 1 ("Yes") explodes every phantom and lets the add continue, while button
                // 2 ("No") cancels it. Any other return value continues without exploding.
                if (this.CheckIfPhantomNeedsToExplode(udo))
                {
                    var msgResult = CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PhantomFoundInMor"), 1,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"));
                    if (msgResult == 1)
                        this.AutoExplode(udo);
                    if (msgResult == 2)
                    {
                        SetBubbleEvent(false,
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_MOR_PleaseExplodeAllPhantomsManually"));
                        frm.Freeze(false);
                        return;
                    }
                }

                // A false result cancels the add without a message of its own.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false);
                    frm.Freeze(false);
                }
            }
            catch (NotValidItemException ex)
            {
                // The specific exception types are caught before the general one. Only
                // UDOFormulaException gets extra handling, which moves focus to the faulty formula
                // cell.
                SetBubbleEvent(false, ex.Message);
                frm.Freeze(false);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
                frm.Freeze(false);
            }
            catch (UDOFormulaException ex)
            {
                // HandleEdoFormulaException can switch tabs and set cell focus, and then it
                // returns the text shown to the user.
                SetBubbleEvent(false, HandleEdoFormulaException(ex, businessObjectInfo.CurrentForm));
                frm.Freeze(false);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// True when at least one item line reports that it can explode, so an empty item list
        /// gives false.
        /// </summary>
        private bool CheckIfPhantomNeedsToExplode(IManufacturingOrder mor)
        {
            return mor.Items.Any(p => p.CanExplode());
        }

        /// <summary>
        /// Walks the scrap lines of the udo property and returns the item code of the first line
        /// whose issue type is "B" or "F" and whose item manage type is "B" or "S". It returns an
        /// empty string when no line matches or there are no scrap lines.
        /// </summary>
        private string CheckIfInvalidIssueTypeAndReturnItemCode(IManufacturingOrder mor)
        {
            var sc = udo.Scraps;
            for (int i = 0; i < sc.Count; i++)
            {
                // SetCurrentLine moves the cursor that the U_ fields read from, so the field reads
                // below refer to line i.
                udo.Scraps.SetCurrentLine(i);
                var issueType = udo.Scraps.U_IssueType;
                if (issueType == "B" || issueType == "F")
                {
                    string itemCode = udo.Scraps.U_ItemCode;
                    var itemManageType = ItemUtils.GetItemManageType(string.Empty, itemCode);
                    if (itemManageType == "B" ||
                        itemManageType == "S")
                        return itemCode;
                }
            }

            return string.Empty;
        }

        private void AutoExplode(IManufacturingOrder mor)
        {
            for (int i = 0; i < mor.Items.Count; i++)
            {
                mor.Items.SetCurrentLine(i);
                if (mor.Items.CanExplode())
                {
                    mor.Items.ExplodePhantom();
                    this.AutoExplode(mor);
                    return;
                }

            }
        }

        /// <summary>
        /// Maps a tab item ID to a pane level and, for most tabs, the matrix that form settings
        /// apply to. For example, tab_6 and RtTab1 both show pane 8 with "Operation", and tab_88
        /// shows pane 88 without touching settings. Unknown IDs do nothing, and errors end up on
        /// the status bar.
        /// </summary>
        private void SwitchPanel(string ItemUID)
        {
            try
            {
                var frm = GetApplication().Forms.ActiveForm;
                if (ItemUID == "tab_0")
                {
                    try
                    {
                        // Freezing stops redraws while the pane and settings change, and the
                        // finally block unfreezes even if a setting throws.
                        frm.Freeze(true);
                        frm.PaneLevel = 1;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "CoProducts";
                    }
                    catch (Exception ex)
                    {
                        // The rethrow reaches the outer catch, which reports the message on the
                        // status bar instead of propagating it.
                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_1")
                {

                    try
                    {
                        frm.Freeze(true);
                        frm.PaneLevel = 2;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "Phantoms";
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_2")
                {
                    try
                    {
                        frm.Freeze(true);
                        frm.PaneLevel = 3;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "Items";
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_3")
                {
                    try
                    {
                        frm.Freeze(true);
                        frm.PaneLevel = 4;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "Scraps";
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_4")
                {
                    try
                    {
                        frm.Freeze(true);
                        frm.PaneLevel = 5;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "Documents";
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_5")
                {
                    try
                    {
                        frm.Freeze(true);
                        frm.PaneLevel = 6;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "SalesOrd";
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_6")
                {
                    try
                    {

                        frm.Freeze(true);
                        frm.PaneLevel = 8;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "Operation";
                    }
                    catch (Exception ex)
                    {

                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                }

                else if (ItemUID == "tab_88")
                {
                    try
                    {
                        frm.Freeze(true);
                        frm.PaneLevel = 88;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                }

                else if (ItemUID == "RtTab1")
                {
                    // The RtTab branches have no finally, so the form is unfrozen here only when
                    // the calls before it succeed.
                    frm.Freeze(true);
                    frm.PaneLevel = 8;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "Operation";
                    frm.Freeze(false);
                }
                else if (ItemUID == "RtTab2")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 9;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "OperPrpGrd";
                    frm.Freeze(false);
                }
                else if (ItemUID == "RtTab3")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 10;
                    frm.Freeze(false);
                }
                else if (ItemUID == "RtTab4")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 11;
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                    BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Builds the message for a formula error and, when possible, puts the cursor on the faulty
        /// cell. With no FieldName it returns the message unchanged. Otherwise FieldName is used as
        /// a matrix item ID, and focus goes to its "formula" column, or to column 0 if none has
        /// that ID.
        /// </summary>
        private string HandleEdoFormulaException(UDOFormulaException ex, SAPbouiCOM.Form frm)
        {
            if (string.IsNullOrEmpty(ex.FieldName)) return ex.Message;
            SAPbouiCOM.Matrix mtx = frm.Items.Item(ex.FieldName).Specific as SAPbouiCOM.Matrix;
            int column = 0;
            for (int i = 0; i < mtx.Columns.Count; i++)
                if (mtx.Columns.Item(i).UniqueID == "formula")
                {
                    column = i;
                    break;
                }
            // Matrices not registered in the constructor get no focus change, but the message is
            // still returned.
            var info = MtxInfo.GetInformations(ex.FieldName);
            if (info != null)
            {
                // If the matrix sits on a pane other than the current one, the tab is clicked and
                // the pane is switched before focus is set. Otherwise focus is set on the same
                // column.
                if (frm.PaneLevel != info.PaneLevel)
                {
                    // Clicks the tab and then calls SwitchPanel, so both the visible pane and the
                    // form settings follow the matrix before focus is set.
                    frm.Items.Item(info.ButtonUID).Click();
                    this.SwitchPanel(info.ButtonUID);
                    // ex.Row is shifted by one, so Row 0 focuses the first matrix row.
                    mtx.SetCellFocus(ex.Row + 1, column);
                }
                else
                {
                    mtx.SetCellFocus(ex.Row + 1, column);
                }
            }

            return ex.Message;

        }

        /// <summary>
        /// Runs only when the "Resch" user data source holds "Y", and resets it to "N" first so the
        /// prompt appears once per flag. If the order is linked to other orders and the user
        /// agrees, every related order is loaded into scheduling parameters and passed to the
        /// schedule results form. This reads the form field set in OnFormDataUpdateBefore.
        /// </summary>
        private void ReschedulingSemiMorsChecking(Form frm)
        {
            if (form.DataSources.UserDataSources.Item("Resch").Value.Trim() == "Y")
            {
                form.DataSources.UserDataSources.Item("Resch").Value = "N";
                bool showMsg = false;
                // Rescheduling is offered only when the order is linked to other orders. That
                // means it has a parent order, has child orders, or appears as a child or as a
                // parent in @DORBEFEN_OMAR.
                if (udo.U_ParentMorDocEntry > 0 ||
                    CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.ContainsChildMors(string.Empty, udo.DocEntry) ||
                    QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMAR", "DocEntry", "U_ChildDocEntry", udo.DocEntry) != 0 ||
                    QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMAR", "DocEntry", "U_ParentDocEntry", udo.DocEntry) != 0)
                { showMsg = true; }
                if (showMsg)
                {
                    var result = CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResceduleChilds"),
                                                                           1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"));
                    if (result == 1)
                    {
                        // Each entry is an order DocEntry; every one is loaded with GetByKey and
                        // added to the parameters.
                        List<int> morsList = (udo as API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor();
                        MultiScheduleParameters parameters = new MultiScheduleParameters(string.Empty);
                        ProgressBarManager progressBar =
                            new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", morsList.Count + 2);
                        try
                        {
                            progressBar.SetText($"{1}/{morsList.Count + 2}");
                            progressBar.NextPosition();
                            int counter = 0;
                            foreach (int i in morsList)
                            {
                                IManufacturingOrder morObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                                morObj.GetByKey(i.ToString());
                                parameters.Add(morObj);
                                progressBar.NextPosition();
                                progressBar.SetText($"{++counter}/{morsList.Count + 2}");
                            }

                            // Parents are updated, lower-level children created and the orders
                            // sorted before InputList is copied, so the results form receives the
                            // prepared list.
                            parameters.UpdateParents();
                            parameters.CreateLowerlevelChildren();
                            parameters.SortMor();
                            progressBar.NextPosition();
                            progressBar.SetText($"{morsList.Count + 1}/{morsList.Count + 2}");
                            ScheduleResults results = new ScheduleResults();
                            results.Results.AddRange(parameters.InputList);
                            progressBar.NextPosition();
                            // The mode and results go into static members of the results form,
                            // which are set before the form is dispatched so that it can read them
                            // when it loads.
                            MORScheduleResultsForm.Mode = CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreationUpdate;
                            MORScheduleResultsForm.ResultsToLoad = results;
                        }
                        finally
                        {
                            // The progress bar is stopped and disposed even if loading an order
                            // throws. In that case the exception skips the Dispatch call, so the
                            // results form is not opened.
                            progressBar.Stop();
                            progressBar.Dispose();
                        }
                        FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
                    }
                }
            }
        }

        /// <summary>
        /// Passes the add result to the object built in OnFormDataAddBefore. A failure there is
        /// shown and registered but not rethrown, so the form reset below still runs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_SynchronizationError"), true, exc);
            }
            var UserDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
            // Clears every user data source, from last to first, and then sets "Resch" back to
            // "N".
            for (int i = (UserDataSources.Count - 1); (0 <= i); i += -1)
            {
                UserDataSources.Item(i).Value = string.Empty;
            }
            UserDataSources.Item("Resch").Value = "N";
            ManufacturingOrderEventHandler.ClearAllDataTables(businessObjectInfo.CurrentForm);
            // Replaces the cached relation rows for this order, keyed "MOR" plus its DocEntry,
            // with an empty list.
            FormDataHolder.SetResource("MOR" + udo.DocEntry, "TempData", new List<ManufacturingOrderRelationUIModel>());

        }

        /// <summary>
        /// Same checks as OnFormDataAddBefore, with two differences: the form's data tables are
        /// saved before the form is read, and the form is kept in the form field for
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            form = businessObjectInfo.CurrentForm;
            bool result = false;
            try
            {
                ManufacturingOrderEventHandler.SaveAllDataTables(form, false);
                udo = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (udo as UIUDOBean).LoadFromForm(form, true);
                string itemCode = CheckIfInvalidIssueTypeAndReturnItemCode(udo);
                if (!string.IsNullOrEmpty(itemCode))
                {
                    SetBubbleEvent(false,
                        $"{Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE")} [Item Number:{itemCode}]");
                    form.Freeze(false);
                    return;
                }

                if (this.CheckIfPhantomNeedsToExplode(udo))
                {
                    var msgResult = CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PhantomFoundInMor"), 1,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"));
                    if (msgResult == 1)
                        this.AutoExplode(udo);
                    if (msgResult == 2)
                    {
                        SetBubbleEvent(false,
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_MOR_PleaseExplodeAllPhantomsManually"));
                        form.Freeze(false);
                        return;
                    }
                }

                result = (udo as UIUDOBean).LoadToFormBeforeUpdate(form);
                try
                {
                    // Sets "Load" to "8". If reading the data source throws, it is created as a
                    // short number of size 5 and then set.
                    form.DataSources.UserDataSources.Item("Load").Value = "8";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "8";
                }

                // Unlike the add path, the cancel message here comes from udo.ErrorDescription.
                if (!result)
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    form.Freeze(false);
                }
            }
            catch (NotValidItemException ex)
            {
                SetBubbleEvent(false, ex.Message);
                form.Freeze(false);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
                form.Freeze(false);
            }
            catch (UDOFormulaException ex)
            {
                SetBubbleEvent(false, HandleEdoFormulaException(ex, businessObjectInfo.CurrentForm));
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Gives the update result to the object built in OnFormDataUpdateBefore. On success it may
        /// offer rescheduling of related orders, and it always reloads the form from the stored
        /// form field without refreshing combo boxes.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_SynchronizationError"), true, exc);
            }

            // Rescheduling runs only after a successful update, and only if "Resch" was set to
            // "Y".
            if (businessObjectInfo.ActionSuccess)
            {
                ReschedulingSemiMorsChecking(businessObjectInfo.CurrentForm);
            }

            (udo as API.Documents.ManufacturingOrder.ManufacturingOrder).LoadToFormWithourRefreshingComboBoxes(form);
            // Revisions are enabled or disabled only on success. The reload above and the "Load"
            // value run either way.
            if (businessObjectInfo.ActionSuccess)
            {
                (udo as API.Documents.ManufacturingOrder.ManufacturingOrder).EnableDisableRevisions(form, udo.U_Status, true);
            }
            form.DataSources.UserDataSources.Item("Load").Value = "8";

            FormDataHolder.SetResource("MOR" + udo.DocEntry, "TempData", new List<ManufacturingOrderRelationUIModel>());
        }

        /// <summary>
        /// Cancels a delete when the order built from the form reports that it cannot be deleted,
        /// giving its ErrorDescription. The local form variable hides the form field, and the
        /// finally block unfreezes on every path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                udo = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)(udo as IUIManufacturingOrder)).LoadFromForm(form);
                if (!udo.CanDelete()) SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done before a load; all load handling happens in OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Refreshes the form after a record loads: it reloads the order, clears three data tables,
        /// puts the form in OK mode unless it is in view mode, and applies status rules. It then
        /// resets the user data sources that track relations and sets per-row editability of the
        /// "col_bin" column in the Items matrix.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var frmItems = form.Items;
            // These COM objects are fetched before the try so the finally block can release them
            // whatever happens.
            var frmItemMatrix = frmItems.Item("Items");
            var frmMatrixSpecific = frmItemMatrix.Specific as SAPbouiCOM.Matrix;
            var matrixColumns = frmMatrixSpecific.Columns;

            try
            {
                form.Freeze(true);
                udo = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as IUIManufacturingOrder).LoadToFormAferDataEvent(form);
                var DataSources = form.DataSources;
                var DataTables = DataSources.DataTables;
                DataTables.Item("OprRscGrdDT").Rows.Clear();
                DataTables.Item("ResPropDT").Rows.Clear();
                DataTables.Item("OperPrpDT").Rows.Clear();
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                var status = udo.U_Status;
                // Status-based enabling and revision handling run only when
                // HasReadOnlyPerrmissionForForm returns false for the current user and
                // DORBEFEN_OMOR.
                if (!CylaLia.Core.DI.Queries.Query.Queries.HasReadOnlyPerrmissionForForm(string.Empty,
                    ConnectionHolder.Company.UserSignature, "DORBEFEN_OMOR"))
                {
                    API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(form, status, true);
                    (udo as IUIManufacturingOrder).EnableDisableRevisions(form, status, true);
                }

                API.Documents.ManufacturingOrder.ManufacturingOrder.UIRefreshRevisionCombobox(form);
                ManufacturingOrderEventHandler.SetSchedulingDateControls(form, udo.U_SchedulingMtd, udo.U_Status);
                var udss = DataSources.UserDataSources;
                udss.Item("Resch").Value = "N";
                udss.Item("LoadedL").Value = "N";
                // "parentUDS" takes the order's U_ParentMorDocNum as text.
                udss.Item("parentUDS").Value = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "U_ParentMorDocNum", "DocEntry", udo.DocEntry).ToString();
                // "morRelDS" is "Y" when the order appears as either a child or a parent in
                // @DORBEFEN_OMAR.
                udss.Item("morRelDS").Value = String.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OMAR", "Code", "U_ChildDocEntry", udo.DocEntry)) && String.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OMAR", "Code", "U_ParentDocEntry", udo.DocEntry)) ? "N" : "Y";

                // The index stays 0 when no column is named "col_bin". Because the next check
                // needs an index above 0, a missing column, or one at index 0, skips the
                // editability step.
                int colIssueTypeIndex = 0;
                for (int i = 0; i < matrixColumns.Count; i++)
                {
                    if (matrixColumns.Item(i).UniqueID == "col_bin")
                    {
                        colIssueTypeIndex = i;
                        break;
                    }
                }
                if (colIssueTypeIndex > 0)
                {

                    // Keyed by matrix row, starting at 1, then by column index, with a list of
                    // property name and value pairs. For example, items with issue types "M" and
                    // "B" make row 1 read-only and row 2 editable.
                    var matrixEditProperties = new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();

                    var CurMorItem = 1;
                    foreach (IManufacturingOrderItems moritem in udo.Items)
                    {
                        // The comparison ignores case, so "m" also locks the cell.
                        if (moritem.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var curCell = new Dictionary<int, List<Tuple<string, object>>>()
                            {
                                { colIssueTypeIndex,new List<Tuple<string, object>>()
                                    {
                                        {new Tuple<string, object>("editable",false)}
                                    }
                                }
                            };
                            matrixEditProperties.Add(CurMorItem, curCell);
                        }
                        else
                        {
                            Dictionary<int, List<Tuple<string, object>>> curCell = new Dictionary<int, List<Tuple<string, object>>>()
                            {
                                { colIssueTypeIndex,new List<Tuple<string, object>>()
                                    {
                                        {new Tuple<string, object>("editable",true)}
                                    }
                                }
                            };
                            matrixEditProperties.Add(CurMorItem, curCell);
                        }
                        CurMorItem++;
                    }

                    FormTools.SetPropertiesForMatrixCells(frmMatrixSpecific, matrixEditProperties);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(matrixColumns, frmMatrixSpecific, frmItemMatrix, frmItems);
            }
        }

        private void MORSchedulingTypeChange()
        {
        }

        /// <summary>
        /// True only for edit, matrix and combo box items; every other item type gives false.
        /// </summary>
        private bool ItemIsEditable(Item item)
        {
            bool result = true;
            if (item.Type != BoFormItemTypes.it_EDIT &&
                item.Type != BoFormItemTypes.it_MATRIX &&
                item.Type != BoFormItemTypes.it_COMBO_BOX)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_ManufacOrd are handled by this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ManufacOrd");
        }
    }
}
