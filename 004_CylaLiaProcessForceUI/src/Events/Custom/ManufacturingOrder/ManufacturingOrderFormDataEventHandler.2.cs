/*
 * Handles data events of the manufacturing order form. Before an add or update, it builds a fresh
 * order object from the form, rejects certain scrap lines, asks the user whether to explode
 * phantom lines, and cancels the event through SetBubbleEvent with a message when a check fails.
 * The after-add, after-update and after-load handlers sync the order, reset the form's user data
 * sources and grids, and set editability by status. After a successful update, they can open a
 * rescheduling result form for related orders. The udo property holds the order object built in a
 * before-event, and the matching after-event reuses it. The form field is set in
 * OnFormDataUpdateBefore and read later by OnFormDataUpdateAfter and ReschedulingSemiMorsChecking,
 * so the update events must arrive in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormBuilders;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.DB.Queries;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Order object shared by the event handlers. Each before-event assigns a new one built
        /// from the form, and the after-events read it back. Reading it while unset creates an
        /// empty order on demand, so a getter call never returns null unless null was assigned
        /// through the setter.
        /// </summary>
        private API.Documents.ManufacturingOrder.IManufacturingOrder udo
        {
            get
            {
                // Lazy creation happens only on the first read with no value stored. Any later
                // assignment, including null, replaces the stored object.
                if (_udo == null)
                    _udo = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                return _udo;
            }

            set => _udo = value;
        }

        public ManufacturingOrderFormDataEventHandler() : base()
        {
            // Maps each matrix UID to its tab button UID and pane level. HandleEdoFormulaException
            // uses this map to switch to the right tab before focusing a cell. The pane levels
            // match the ones SwitchPanel sets for the same buttons; for example, "Scraps" goes
            // with tab_3 and pane 4.
            MtxInfo = new MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_2", 3);
            MtxInfo.AddInformation("CoProducts", "tab_0", 1);
            MtxInfo.AddInformation("Scraps", "tab_3", 4);
            MtxInfo.AddInformation("Phantoms", "tab_1", 2);
        }

        /// <summary>
        /// Validates a new order before the add goes through. Any failed check or thrown exception
        /// cancels the add with a message. Exceptions escaping the inner handlers are logged and
        /// rethrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Rebuilds the order from the current form contents, so the checks below see
                    // what the user entered and not an earlier object.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (udo as UIUDOBean).LoadFromForm(currentForm, true);
                    // A non-empty item code means a scrap line failed the issue type rule, and the
                    // add is refused with that item number in the message.
                    var itemCode = CheckIfInvalidIssueTypeAndReturnItemCode(udo);

                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        // Passing false to SetBubbleEvent cancels the add. The form is unfrozen on
                        // every cancel path so it stays usable.
                        SetBubbleEvent(false, 
                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE") +
                            string.Format(" [Item Number:{0}]", itemCode));
                        currentForm.Freeze(false);
                        return;
                    }

                    // Prompts only when at least one item line can still be exploded.
                    if (CheckIfPhantomNeedsToExplode(udo))
                    {
                        // The message box returns the 1-based index of the pressed button: 1 for
                        // Yes, 2 for No.
                        var messageBoxResult = Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PhantomFoundInMor"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"));

                        if (messageBoxResult == 1)
                        {
                            // Yes explodes every phantom line in place on the order object, and
                            // processing continues to the form load below.
                            AutoExplode(udo);
                        }

                        if (messageBoxResult == 2)
                        {
                            // No cancels the add, leaving the phantoms for the user to explode by
                            // hand.
                            SetBubbleEvent(false, 
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_PleaseExplodeAllPhantomsManually"));
                            currentForm.Freeze(false);
                            return;
                        }
                    }

                    // Writes the possibly changed order back to the form. A false result cancels
                    // the add without a message of its own.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    {
                        SetBubbleEvent(false);
                        currentForm.Freeze(false);
                    }
                }
                catch (NotValidItemException notValidItemException)
                {
                    SetBubbleEvent(false, notValidItemException.Message);
                    currentForm.Freeze(false);
                }
                catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException e)
                {
                    SetBubbleEvent(false, e.Message);
                    currentForm.Freeze(false);
                }
                catch (UDOFormulaException ex)
                {
                    // Formula errors also move focus to the failing matrix cell when possible,
                    // before the message is shown.
                    SetBubbleEvent(false, HandleEdoFormulaException(ex, businessObjectInfo.CurrentForm));
                    currentForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    currentForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }

        /// <summary>
        /// True when any item line reports that it can be exploded; an order with no item lines
        /// gives false.
        /// </summary>
        private bool CheckIfPhantomNeedsToExplode(IManufacturingOrder mor)
        {
            return mor.Items.Any((p) => p.CanExplode());
        }
        
        /// <summary>
        /// Reads the scrap lines of the udo property, not the passed order; both are the same
        /// object in the shown callers. Only the first scrap line with issue type "B" or "F"
        /// decides the result. Its item code is returned if the item's manage type is "B" or "S";
        /// otherwise, or if no such line exists, an empty string is returned.
        /// </summary>
        private string CheckIfInvalidIssueTypeAndReturnItemCode(IManufacturingOrder mor)
        {
            for (int i = 0; i < udo.Scraps.Count; i++)
            {
                // SetCurrentLine moves the scrap cursor, so the U_ fields below read line i.
                udo.Scraps.SetCurrentLine(i);

                var issueType = udo.Scraps.U_IssueType;
                if (issueType == "B" || issueType == "F")
                {
                    var itemCode = udo.Scraps.U_ItemCode;
                    var itemManageType = Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, itemCode);

                    if (itemManageType != "B" && itemManageType != "S")
                    {
                        return string.Empty;
                    } 

                    return itemCode;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Explodes phantom lines one at a time. After each explosion, it restarts the scan from
        /// the first line through recursion, so the line list is read again after every change. The
        /// recursion ends only when a full pass finds no line that CanExplode, and each explosion
        /// adds one level of call depth.
        /// </summary>
        private void AutoExplode(IManufacturingOrder mor)
        {
            for (int i = 0; i < mor.Items.Count; i++)
            {
                mor.Items.SetCurrentLine(i);

                if (mor.Items.CanExplode())
                {
                    mor.Items.ExplodePhantom();
                    AutoExplode(mor);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows the pane for a clicked tab button on the active form and points the form settings
        /// at that pane's matrix. Button UIDs not listed here change nothing. Any error goes to the
        /// status bar and is not rethrown.
        /// </summary>
        private void SwitchPanel(string ItemUID)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = GetApplication().Forms.ActiveForm;
                if (ItemUID == "tab_0")
                {
                    try
                    {
                        // The form is frozen while the pane and settings change. The finally block
                        // unfreezes it even when a step throws.
                        form.Freeze(true);
                        form.PaneLevel = 1;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CoProducts";
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }else if (ItemUID == "tab_1")
                {
                    try
                    {
                        form.Freeze(true);
                        form.PaneLevel = 2;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "Phantoms";
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_2")
                {
                    try
                    {
                        form.Freeze(true);
                        form.PaneLevel = 3;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "Items";
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_3")
                {
                    try
                    {
                        form.Freeze(true);
                        form.PaneLevel = 4;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "Scraps";
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_4")
                {
                    try
                    {
                        form.Freeze(true);
                        form.PaneLevel = 5;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "Documents";
                        // The documents pane also reloads the linked documents each time it is
                        // shown.
                        API.Tools.ManufacturingOrderTools.DocumentsTools.LoadLinkedDocuments(form);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_5")
                {
                    try
                    {
                        form.Freeze(true);
                        form.PaneLevel = 6;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "SalesOrd";
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_6")
                {
                    try
                    {
                        form.Freeze(true);
                        // tab_6 and RtTab1 both show pane 8 with the "Operation" matrix.
                        form.PaneLevel = 8;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "Operation";
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (ItemUID == "tab_88")
                {
                    try
                    {
                        form.Freeze(true);
                        // Pane 88 has no matrix, so the settings target is left as it was.
                        form.PaneLevel = 88;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (ItemUID == "RtTab1")
                {
                    // The routing sub-tabs have no try/finally. If a step throws, the outer catch
                    // reports it and the form stays frozen.
                    form.Freeze(true);
                    form.PaneLevel = 8;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Operation";
                    form.Freeze(false);
                }
                else if (ItemUID == "RtTab2")
                {
                    form.Freeze(true);
                    form.PaneLevel = 9;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "OperPrpGrd";
                    form.Freeze(false);
                }
                else if (ItemUID == "RtTab3")
                {
                    // Panes 10 and 11 change only the pane level; the settings target keeps its
                    // last matrix.
                    form.Freeze(true);
                    form.PaneLevel = 10;
                    form.Freeze(false);
                }
                else if (ItemUID == "RtTab4")
                {
                    form.Freeze(true);
                    form.PaneLevel = 11;
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Builds the message for a formula error and moves the cursor to the matrix cell that
        /// caused it. An empty FieldName returns the message with no focus change. Otherwise
        /// FieldName is used as the UID of a matrix on the form.
        /// </summary>
        private string HandleEdoFormulaException(UDOFormulaException ex, SAPbouiCOM.Form frm)
        {
            if (string.IsNullOrEmpty(ex.FieldName))
            {
                return ex.Message;
            }

            var mtx = frm.Items.Item(ex.FieldName).Specific as SAPbouiCOM.Matrix;

            // The column index stays 0 when no column has the UID "formula", so focus then lands
            // in the first column.
            int formula = 0;
            for (int i = 0; i < mtx.Columns.Count; i++)
            {
                if (mtx.Columns.Item(i).UniqueID == "formula")
                {
                    formula = i;
                    break;
                }
            }

            // Focus is set only for matrices listed in MtxInfo. Other matrices get the message
            // alone.
            var tabInfo = MtxInfo.GetInformations(ex.FieldName);
            if (tabInfo != null)
            {
                if (frm.PaneLevel != tabInfo.PaneLevel)
                {
                    // On another pane, the tab button is clicked first and SwitchPanel is called
                    // to bring the matrix into view before focusing it. Matrix rows are 1-based,
                    // so ex.Row 0 focuses row 1.
                    frm.Items.Item(tabInfo.ButtonUID).Click();
                    SwitchPanel(tabInfo.ButtonUID);
                    mtx.SetCellFocus(ex.Row + 1, formula);
                }
                else
                {
                    // On the current pane the column index found above is used directly.
                    mtx.SetCellFocus(ex.Row + 1, formula);
                }
            }

            return ex.Message;
        }

        /// <summary>
        /// Offers to reschedule all orders related to the current one after an update. It reads the
        /// class-level form field set in OnFormDataUpdateBefore, not the frm argument, and it works
        /// on the udo property.
        /// </summary>
        private void ReschedulingSemiMorsChecking(SAPbouiCOM.Form frm)
        {
            // Runs only when the "Resch" flag is "Y". The flag is reset to "N" at once, so one
            // flagged update prompts at most once.
            if (form.DataSources.UserDataSources.Item("Resch").Value.Trim() == "Y")
            {
                form.DataSources.UserDataSources.Item("Resch").Value = "N";

                bool ifHaveChildsOrParent = false;

                // Related orders are those with a parent order, child orders, or a row in
                // @DORBEFEN_OMAR that has this order as child or as parent.
                if (udo.U_ParentMorDocEntry > 0 ||
                    (API.Tools.ItemUtils.Technology.ContainsChildMors(string.Empty, udo.DocEntry)) ||
                    (Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMAR", "DocEntry", "U_ChildDocEntry", udo.DocEntry) != 0) ||
                    (Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMAR", "DocEntry", "U_ParentDocEntry", udo.DocEntry) != 0))
                {
                    ifHaveChildsOrParent = true;
                }

                if (ifHaveChildsOrParent)
                {

                    // Only Yes, button 1, starts the rescheduling. Any other answer leaves the
                    // orders unchanged.
                    if (Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResceduleChilds"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No")) == 1)
                    {
                        // Collects the DocEntry of every order with any relation to the current
                        // one. Each is loaded fresh from the database in the loop.
                        var result = (udo as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor();
                        MultiScheduleParameters msp = new MultiScheduleParameters(string.Empty);
                        // The bar has result.Count + 2 steps: one before loading, one per loaded
                        // order, one after sorting, and one after building the results. For 3
                        // related orders, the maximum is 5.
                        ProgressBarManager pb = new ProgressBarManager(ConnectionHolder.Application , "DORBEFEN_CreateSchedulingReport", result.Count + 2);
                        try
                        {
                            pb.SetText($"{1}/{result.Count+2}");
                            pb.NextPosition();
                            var i = 0;
                            foreach (int docEntry in result)
                            {
                                var mor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                                mor.GetByKey(docEntry.ToString());
                                msp.Add(mor);
                                pb.NextPosition();
                                pb.SetText($"{++i}/{result.Count +2}");
                            }

                            // Parents are updated before lower-level children are created, and
                            // sorting runs last, so InputList is in its final order when copied
                            // into the results.
                            msp.UpdateParents();
                            msp.CreateLowerlevelChildren();
                            msp.SortMor();
                            pb.NextPosition();
                            pb.SetText($"{result.Count+1}/{result.Count +2}");
                            ScheduleResults SchedulingResult = new ScheduleResults();
                            SchedulingResult.Results.AddRange(msp.InputList);
                            pb.NextPosition();
                            // The mode and results are set on the result form class before the
                            // form is dispatched, so both are in place when LoadForm runs.
                            MORScheduleResultsForm.Mode = CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreationUpdate;
                            MORScheduleResultsForm.ResultsToLoad = SchedulingResult;
                        }
                        finally
                        {
                            // The finally block stops and disposes the progress bar even if
                            // loading an order fails. In that case the exception propagates and
                            // the result form is not opened.
                            pb.Stop();
                            pb.Dispose();
                        }
                        // Opens the result form only after the progress bar is gone.
                        FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the order after an add and resets the form for the next entry. Sync failures are
        /// shown and registered but not rethrown, so the reset below still runs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    ExceptionHandler.RegisterError(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_SynchronizationError"), true, ex);
                }

                // Every user data source is blanked, then "Resch" is set back to "N". The order
                // matters because the loop would otherwise leave "Resch" empty.
                var userDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

                int count = userDataSources.Count;
                for (int i = 0; i < count; i++)
                {
                    userDataSources.Item(i).Value = string.Empty;
                }

                userDataSources.Item("Resch").Value = "N";

                ManufacturingOrderEventHandler.ClearAllDataTables(businessObjectInfo.CurrentForm);
                // Replaces the relation data cached under the key MOR plus the DocEntry with an
                // empty list, dropping any pending relation edits for this order.
                FormDataHolder.SetResource($"MOR{udo.DocEntry}", "TempData", new List<Forms.Custom.ManufacturingOrderRelations.ManufacturingOrderRelationUIModel>());
            }
            catch (Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }

        /// <summary>
        /// Validates an order before an update, using the same checks as the add path. It also
        /// stores the current form in the form field, which the update-after handler and the
        /// rescheduling check read later.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                form = businessObjectInfo.CurrentForm;
                var loadBeforeUpdateResult = false;

                try
                {
                    // Grid data tables are saved to the form first, so LoadFromForm below picks up
                    // their current contents.
                    ManufacturingOrderEventHandler.SaveAllDataTables(form, false);
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    var itemCode = CheckIfInvalidIssueTypeAndReturnItemCode(udo);

                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        SetBubbleEvent(false,
                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE") +
                            string.Format(" [Item Number:{0}]", itemCode));
                        form.Freeze(false);
                        return;
                    }

                    if (CheckIfPhantomNeedsToExplode(udo))
                    {
                        var messageBoxResult = Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PhantomFoundInMor"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"));

                        if (messageBoxResult == 1)
                        {
                            AutoExplode(udo);
                        }

                        if (messageBoxResult == 2)
                        {
                            SetBubbleEvent(false, 
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_PleaseExplodeAllPhantomsManually"));
                            form.Freeze(false);
                            return;
                        }
                    }

                    // The result is kept and acted on only after the "Load" flag is set, so the
                    // flag is written even when the update is then cancelled.
                    loadBeforeUpdateResult = (udo as UIUDOBean).LoadToFormBeforeUpdate(form);

                    try
                    {
                        // Sets "Load" to "8". If the user data source does not exist yet, the
                        // indexer throws and the catch adds it as a short number of size 5 before
                        // setting it. OnFormDataUpdateAfter then assumes it exists.
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    
                     if (!loadBeforeUpdateResult)
                    {
                        // A failed form load cancels the update with the order's own error
                        // description.
                        SetBubbleEvent(false, udo.ErrorDescription);
                        form.Freeze(false);
                    }
                }
                catch (NotValidItemException notValidItemException)
                {
                    SetBubbleEvent(false, notValidItemException.Message);
                    form.Freeze(false);
                }
                catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException e)
                {
                    SetBubbleEvent(false, e.Message);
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
            catch (Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }

        /// <summary>
        /// Finishes an update using the order and form stored by OnFormDataUpdateBefore. Sync
        /// errors are reported without stopping the steps below.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    ExceptionHandler.RegisterError(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_SynchronizationError"), true, ex);
                }

                // Rescheduling is offered only when the update succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    ReschedulingSemiMorsChecking(businessObjectInfo.CurrentForm);
                }

                (udo as API.Documents.ManufacturingOrder.ManufacturingOrder).LoadToFormWithourRefreshingComboBoxes(form);

                // Revision fields are enabled or disabled by status only after a successful
                // update. The form is reloaded either way.
                if (businessObjectInfo.ActionSuccess)
                {
                    (udo as API.Documents.ManufacturingOrder.ManufacturingOrder).EnableDisableRevisions(form,
                        udo.U_Status, true);
                }
                var status = udo.U_Status;
                // Relies on the "Load" data source added in OnFormDataUpdateBefore; if it is
                // missing, this throws and is logged and rethrown by the outer catch.
                form.DataSources.UserDataSources.Item("Load").Value = "8";
                // Resets the cached relation list for this order, as after an add.
                FormDataHolder.SetResource($"MOR{udo.DocEntry}", "TempData", new List<Forms.Custom.ManufacturingOrderRelations.ManufacturingOrderRelationUIModel>());
            }
            catch(Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }

        /// <summary>
        /// Refuses a delete when the order reports it cannot be deleted, or when loading it throws.
        /// The form is frozen while checking and always unfrozen in the finally block.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var currentForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo);
                try
                {
                    currentForm.Freeze(true);
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    ((UIUDOBean)(udo as IUIManufacturingOrder)).LoadFromForm(currentForm);

                    // CanDelete false cancels the delete with the order's error description as the
                    // message.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    // Any failure while building or checking the order cancels the delete rather
                    // than letting it proceed.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }

        /// <summary>
        /// Does no work before loading; only the logging and rethrow wrapper is present.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch(Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the business object from the loaded form, resets the grid tables and flags, and
        /// sets the form state by status. Errors inside the inner block are logged and shown in the
        /// status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reloads the order after a record is shown, then sets up grids, flags and item-line
            // editability. Errors in the inner block are logged and shown but not rethrown.
            try
            {
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
                SAPbouiCOM.Items items = frm.Items;
                // The matrix COM objects are taken outside the inner try, so the finally block can
                // release them whatever happens. If "Items" is missing, this throws straight to
                // the outer catch.
                SAPbouiCOM.Item formItem = items.Item("Items");

                SAPbouiCOM.Matrix matrix = formItem.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Columns matrixCols = matrix.Columns;
                try
                {
                    frm.Freeze(true);
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (udo as UIUDOBean).LoadFromForm(frm);
                    (udo as IUIManufacturingOrder).LoadToFormAferDataEvent(frm);

                    var dataSource = frm.DataSources;
                    var dataTables = dataSource.DataTables;
                    // Clears the three operation and resource grids, so rows from a previously
                    // shown order do not remain.
                    dataTables.Item("OprRscGrdDT").Rows.Clear();
                    dataTables.Item("ResPropDT").Rows.Clear();
                    dataTables.Item("OperPrpDT").Rows.Clear();
                    if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        // A freshly loaded record is put in OK mode unless the form is in view
                        // mode, which is kept.
                        frm.Mode = BoFormMode.fm_OK_MODE;
                    }

                    var status = udo.U_Status;
                    // Status-based enabling runs only for users without read-only permission on
                    // this form. Read-only users keep the form as loaded. The revision combo box
                    // is refreshed for everyone.
                    if (!Core.DI.Queries.Query.Queries.HasReadOnlyPerrmissionForForm(string.Empty, ConnectionHolder.Company.UserSignature, "DORBEFEN_OMOR"))
                    {
                        API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(frm, status, true);
                        (udo as IUIManufacturingOrder).EnableDisableRevisions(frm, status, true);
                    }
                    API.Documents.ManufacturingOrder.ManufacturingOrder.UIRefreshRevisionCombobox(frm);

                    var userDataSources = dataSource.UserDataSources;
                    userDataSources.Item("Resch").Value = "N";

                    userDataSources.Item("LoadedL").Value = "N";

                    var udsRow = userDataSources.Item("parentUDS");
                    // Shows the parent order's document number for this DocEntry as text.
                    udsRow.Value = (Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "U_ParentMorDocNum", "DocEntry", udo.DocEntry)).ToString();

                    // "Y" when this order is a child or a parent in any @DORBEFEN_OMAR row.
                    userDataSources.Item("morRelDS").Value = (string.IsNullOrEmpty(Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OMAR", "Code", "U_ChildDocEntry", udo.DocEntry)) && string.IsNullOrEmpty(Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OMAR", "Code", "U_ParentDocEntry", udo.DocEntry))) ? "N" : "Y";



                    // An index of 0 also covers "col_bin" not being found, and in that case the
                    // per-row editability below is skipped.
                    int phantomColIndex = 0;
                    for (int i = 0; i < matrixCols.Count; i++)
                    {
                        if (matrixCols.Item(i).UniqueID == "col_bin")
                        {
                            phantomColIndex = i;
                            break;
                        }
                    }

                    if (phantomColIndex > 0)
                    {
                        Dictionary<int, Dictionary<int, List<Tuple<string, object>>>> dictioanryOfPropertiesToSet = new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();
                        // Row numbers start at 1 to match the matrix's 1-based rows, one per item
                        // line in order.
                        int row = 1;
                        foreach (var item in udo.Items)
                        {
                            // Issue type "M", in any letter case, makes the cell in that column
                            // read-only; every other type makes it editable. For item lines with
                            // types M then B, row 1 gets editable false and row 2 gets editable
                            // true.
                            if (item.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                            {

                                Dictionary<int, List<Tuple<string, object>>> colList = new Dictionary<int, List<Tuple<string, object>>>();
                                colList.Add(phantomColIndex, new List<Tuple<string, object>>() { new Tuple<string, object>("editable", false) });

                                dictioanryOfPropertiesToSet.Add(row, colList);
                            }
                            else
                            {
                                Dictionary<int, List<Tuple<string, object>>> colList = new Dictionary<int, List<Tuple<string, object>>>();
                                colList.Add(phantomColIndex, new List<Tuple<string, object>>() { new Tuple<string, object>("editable", true) });

                                dictioanryOfPropertiesToSet.Add(row, colList);
                            }
                            row++;
                        }
                        // Applies all collected cell properties in a single call after the loop.
                        Core.UI.Tools.FormTools.SetPropertiesForMatrixCells(matrix, dictioanryOfPropertiesToSet);
                    }
                    API.Tools.ManufacturingOrderTools.DocumentsTools.LoadLinkedDocuments(frm);
                }
                catch (Exception ex)
                {
                    Logging.extreeme.Log(ex);
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    frm.Freeze(false);
                    // Releases the column, matrix, item and items COM wrappers after the form is
                    // unfrozen.
                    Core.DI.Tools.Memory.ReleaseComObject(matrixCols, matrix, formItem, items);
                }
            }
            catch(Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }

        /// <summary>
        /// Limits these handlers to the form type named in the EnableEvent attribute; data events
        /// from any other form return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ManufacOrd");
            }
            catch(Exception e)
            {
                Logging.extreeme.Log(e);
                throw;
            }
        }
    }
}
