/*
 * Handles the data events of the manufacturing order form: add, update, delete and load. Before an
 * add or update it builds a new manufacturing order document from the form, checks scrap issue
 * types, checks the BOM (update only) and offers to explode phantom lines, then writes the
 * document back to the form. Any failed check cancels the event with SetBubbleEvent(false,
 * message) and unfreezes the form. The document kept in _udo by a Before handler is the one the
 * matching After handler reads, so each After handler relies on its Before handler having run. An
 * update can instead be turned into a reschedule of related orders, which cancels the update and
 * opens a results form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormHandlers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Functional;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Synchronization;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The same form type string is what HandleEvent accepts, so this handler only acts on that
    /// form.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]

    class ManufacturingOrderFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Backing field for udo. It is replaced by each Before handler and by OnFormDataLoadAfter,
        /// and read by the After handlers.
        /// </summary>
        private IManufacturingOrder _udo;

        /// <summary>
        /// Set only in OnFormDataUpdateBefore and read again in OnFormDataUpdateAfter. It stays
        /// null until an update-before has run.
        /// </summary>
        private SAPbouiCOM.Form form;

        /// <summary>
        /// Lazy accessor. The first read with nothing stored creates a blank pf_MO document, so
        /// reads never return null unless the factory does.
        /// </summary>
        private IManufacturingOrder udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_MO);
                }
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }

        /// <summary>
        /// Records, for each line matrix, the folder button that shows it and the pane level it
        /// lives on. HandleEdoFormulaException uses this to bring a failing matrix into view.
        /// </summary>
        public ManufacturingOrderFormDataEventHandler() : base()
        {
            MtxInfo = new MatrixAdditionalInformation();

            // These pane levels match the ones SwitchPanel sets for the same buttons: tab_0 is
            // pane 1, tab_1 is pane 2, tab_2 is pane 3 and tab_3 is pane 4. Change both places
            // together.
            MtxInfo.AddInformation("Items", "tab_2", 3);
            MtxInfo.AddInformation("CoProducts", "tab_0", 1);
            MtxInfo.AddInformation("Scraps", "tab_3", 4);
            MtxInfo.AddInformation("Phantoms", "tab_1", 2);
        }

        #region Add

        /// <summary>
        /// Met before to add
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //**********************************
                //** POBIERANIE UDO
                //**********************************

                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;

                // Stays false unless LoadToFormBeforeAdd returns true. Declining the BOM restore
                // prompt leaves it false, and the add is then cancelled further down.
                bool IsLoad = false;

                try
                {
                    // A new document is built for every add, so nothing from an earlier event
                    // carries over. OnFormDataAddAfter works on this same instance.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_MO) as IManufacturingOrder;

                    //**********************************
                    //** POBRANIE DANYCH Z FORMULARZA
                    //**********************************

                    (udo as UIUDOBean).LoadFromForm(frm, true);

                    //**********************************************
                    //** REJESTRACJA LINII W ISSUE TYPIE INNYM NIZ : M, B, F ORAZ BATCH/SERIAL
                    //**********************************************

                    string itemNumber = CheckIfInvalidIssueTypeAndReturnItemCode(udo);
                    // An empty result means no scrap line broke the issue-type rule.
                    if (!string.IsNullOrEmpty(itemNumber))
                    {
                        // The item code is appended to the translated text. For example, item A100
                        // gives "... [Item Number:A100]".
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE") + string.Format(" [Item Number:{0}]", itemNumber));
                        frm.Freeze(false);
                        return;
                    }
                    // The user is only asked when at least one item line reports it can be
                    // exploded.
                    if (CheckIfPhantomNeedsToExplode(udo))
                    {
                        int msgResult = 0;
                        // Button 1 is Yes, button 2 is No, and button 1 is the default.
                        msgResult = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_PhantomFoundInMor"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "");
                        // The two checks are separate. A result that matches neither button
                        // continues the add without exploding anything.
                        if (msgResult == (int)BoMessageBoxResult.mbr_Btn1)
                        {
                            // Explodes every explodable line, including ones that become
                            // explodable after an earlier explosion.
                            AutoExplode(udo);
                        }
                        // Choosing No cancels the add and asks the user to explode the phantoms by
                        // hand.
                        if (msgResult == (int)BoMessageBoxResult.mbr_Btn2)
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MOR_PleaseExplodeAllPhantomsManually"));
                            frm.Freeze(false);
                            return;
                        }
                    }

                    //**********************************
                    //** ŁADOWANIE DANYCH DO FORMULARZA
                    //**********************************
                    try
                    {
                        // Writes the validated document back to the form. A false result cancels
                        // the add below.
                        IsLoad = (udo as UIUDOBean).LoadToFormBeforeAdd(frm);
                    }
                    catch (PhantomSAPBomDoesntExistException ex)
                    {
                        int result;
                        // The exception text is passed into the translated question, so the user
                        // sees which BOM is missing.
                        result = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_RestoreBOMS", ex.Message), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "");
                        if (result == (int)BoMessageBoxResult.mbr_Btn1)
                        {
                            // Synchronizes the BOMs, then retries the load once. If the retry
                            // throws the same exception again, the inner catch does not handle it;
                            // the general catch below cancels the add with its message.
                            SynchronizeBillOfMaterials(udo);
                            IsLoad = (udo as UIUDOBean).LoadToFormBeforeAdd(frm);
                        }
                    }

                    // This cancel passes no message of its own.
                    if (!(IsLoad))
                    {
                        SetBubbleEvent(false);
                        frm.Freeze(false);
                    }
                }
                catch (NotValidItemException ex)
                {
                    // Each specific exception type cancels the add with its own message and
                    // unfreezes the form. Only the formula case also moves focus to the bad cell.
                    SetBubbleEvent(false, ex.Message);
                    frm.Freeze(false);
                }
                catch(OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    frm.Freeze(false);
                }
                catch (UDOFormulaException ex)
                {
                    // HandleEdoFormulaException can switch panes and focus a cell before it
                    // returns the message that is shown.
                    SetBubbleEvent(false, HandleEdoFormulaException(ex, businessObjectInfo.CurrentForm));
                    frm.Freeze(false);
                }
                catch (Exception ew)
                {
                    SetBubbleEvent(false, (ew.Message));
                    frm.Freeze(false);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Synchronizes the order's own BOM first, then the default MRP BOM of each phantom item.
        /// Each error goes to the status bar, and errors that are not warnings are also registered.
        /// A phantom with no default MRP BOM throws, which skips the phantoms after it.
        /// </summary>
        private void SynchronizeBillOfMaterials(IManufacturingOrder udo)
        {
            foreach (Error error in BillOfMaterialsSynchronizer.SynchronizeBillOfMaterials(string.Empty, udo.U_BOMCode, false).Errors)
            {
                ConnectionHolder.Application.StatusBar.SetText(error.Message, BoMessageTime.bmt_Short, error.IsWarning ? BoStatusBarMessageType.smt_Warning : BoStatusBarMessageType.smt_Error);
                if (!error.IsWarning)
                    ExceptionHandler.RegisterError(error.Message, true, new Exception());
            }
            // Phantom lines with an empty item code are skipped and never looked up.
            foreach (var phantom in udo.Phantoms
                .Where(p => !string.IsNullOrEmpty(p.U_ItemCode)))
            {
                // The phantom's default MRP BOM is synchronized, not a BOM named on the phantom
                // line.
                string defaultBOMCodeForMRP = ItemUtils.GetDefaultBOMForMrp(String.Empty, phantom.U_ItemCode);
                if (string.IsNullOrEmpty(defaultBOMCodeForMRP))
                {
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_DefaultBOMForMRPDoesntExist", phantom.U_ItemCode));
                }
                foreach (Error error in BillOfMaterialsSynchronizer.SynchronizeBillOfMaterials(string.Empty, defaultBOMCodeForMRP, false).Errors)
                {
                    ConnectionHolder.Application.StatusBar.SetText(error.Message, BoMessageTime.bmt_Short, error.IsWarning ? BoStatusBarMessageType.smt_Warning : BoStatusBarMessageType.smt_Error);
                    if (!error.IsWarning)
                        ExceptionHandler.RegisterError(error.Message, true, new Exception());
                }
            }
        }

        /// <summary>
        /// True when any item line can explode. An order with no item lines gives false.
        /// </summary>
        private bool CheckIfPhantomNeedsToExplode(IManufacturingOrder mor)
        {
            return mor.Items.Any(p => p.CanExplode());
        }

        /// <summary>
        /// Moves the scrap cursor of udo over every line. It returns the item code of the first
        /// line whose issue type is "B" or "F" and whose item is managed by "B" or "S"; otherwise
        /// it returns an empty string. A line with any other issue type, such as "M", is skipped
        /// without querying its item.
        /// </summary>
        private string CheckIfInvalidIssueTypeAndReturnItemCode(IManufacturingOrder mor)
        {
            for (int i = 0; i < udo.Scraps.Count; i++)
            {
                // SetCurrentLine moves the shared cursor, so the U_ fields read next belong to
                // line i.
                udo.Scraps.SetCurrentLine(i);
                if (udo.Scraps.U_IssueType == "B" || udo.Scraps.U_IssueType == "F")
                {
                    string itemNumber = udo.Scraps.U_ItemCode;
                    string ItemManageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, itemNumber);

                    if (ItemManageType == "B" || ItemManageType == "S")
                    {
                        return itemNumber;
                    }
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
                    // Returning right after the recursive call stops the loop from going on with
                    // an index that the explosion may have shifted.
                    AutoExplode(mor);
                    return;
                }

            }
        }

        /// <summary>
        /// Maps a folder button UID to a pane level and, for most panes, to the matrix that form
        /// settings apply to. It acts on the active form, not on a passed form. An unknown UID does
        /// nothing. Any error is shown on the status bar and not rethrown.
        /// </summary>
        private void SwitchPanel(String ItemUID)
        {
            try
            {
                SAPbouiCOM.Form frm;
                // HandleEdoFormulaException calls this right after clicking a button on the same
                // form, so the active form is expected to be that one.
                frm = GetApplication().Forms.ActiveForm;

                if (ItemUID == "tab_0")
                {
                    try
                    {
                        // Freezing around the pane change stops flicker; the finally block
                        // unfreezes the form even if a setting fails.
                        frm.Freeze(true);
                        frm.PaneLevel = 1;
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "CoProducts";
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
                        // The Documents pane reloads its linked documents every time it is opened.
                        CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools.DocumentsTools.LoadLinkedDocuments(frm);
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
                        // tab_6 and RtTab1 both open pane 8 with the Operation matrix; no tab here
                        // sets pane 7.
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
                        // Pane 88 changes only the pane level, not the settings matrix.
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
                    frm.Freeze(true);
                    frm.PaneLevel = 8;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "Operation";
                    frm.Freeze(false);
                }

                else if (ItemUID == "RtTab2")
                {
                    // RtTab2 points form settings at the operation properties grid on pane 9.
                    frm.Freeze(true);
                    frm.PaneLevel = 9;
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "OperPrpGrd";
                    frm.Freeze(false);
                }

                else if (ItemUID == "RtTab3")
                {
                    frm.Freeze(true);
                    // RtTab3 and RtTab4 switch to panes 10 and 11 and leave the settings matrix
                    // unchanged.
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

            catch (Exception ewe)
            {
                // This catch is why SwitchPanel never throws to its callers,
                // HandleEdoFormulaException among them.
                ConnectionHolder.Application.StatusBar.SetText(ewe.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Returns the exception message. When FieldName is set, it is treated as a matrix item
        /// UID; the method finds the "formula" column, shows the matrix's pane if needed and
        /// focuses the cell. Row is shifted by one, so ex.Row 2 focuses matrix row 3.
        /// </summary>
        private string HandleEdoFormulaException(UDOFormulaException ex, Form frm)
        {
            // Without a field name there is nothing to focus, so the message is returned as is.
            if (string.IsNullOrEmpty(ex.FieldName))
            {
                return ex.Message;
            }

            // FieldName has to be the UID of an item whose Specific is a Matrix for the focus
            // steps to work.
            Matrix mtx = frm.Items.Item(ex.FieldName).Specific as Matrix;
            // Stays 0 when the matrix has no "formula" column, so focus then goes to the first
            // column.
            int indexFormula = 0;

            for (int i = 0; i < mtx.Columns.Count; i++)
            {
                if (mtx.Columns.Item(i).UniqueID == "formula")
                {
                    indexFormula = i;
                    break;
                }
            }

            // Only the four matrices registered in the constructor get focus handling. Any other
            // matrix just returns the message.
            MatrixAdditionalInformation.MatrixInfo mInfo = MtxInfo.GetInformations(ex.FieldName);
            if (mInfo != null)
            {
                if (frm.PaneLevel != mInfo.PaneLevel)
                {
                    // The button is clicked and SwitchPanel is also called, so the pane level and
                    // the settings matrix are both set before the cell is focused.
                    frm.Items.Item(mInfo.ButtonUID).Click();
                    SwitchPanel(mInfo.ButtonUID);
                    mtx.SetCellFocus(ex.Row + 1, indexFormula);
                }
                else
                {
                    // When the matrix's pane is already showing, focus goes to the same "formula"
                    // column. The row is still shifted by one, as in the switched-pane branch.
                    mtx.SetCellFocus(ex.Row + 1, indexFormula);
                }
            }

            return ex.Message; ;
        }

        /// <summary>
        /// Returns true only when the "Resch" user data source is "Y", the order has related
        /// orders, and the user answers Yes. The flag is reset to "N" before anything else, so it
        /// is used up even when the answer is No or there are no relations.
        /// </summary>
        private bool CheckIfReshcedule(Form frm, IManufacturingOrder order)
        {
            DataSource dataSource = frm.DataSources;
            var uds = dataSource.UserDataSources;
            var resch = uds.Item("Resch");
            try
            {
                if (resch.Value.Trim() == "Y")
                {
                    // Clearing the flag first keeps the next update from asking again.
                    resch.Value = "N";

                    bool isChildOrParent = false;
                    // The conditions are checked in order and stop at the first true one. The two
                    // relation-table lookups only run when the order has no parent entry and no
                    // child orders.
                    if (order.U_ParentMorDocEntry > 0 ||
                        ItemUtils.Technology.ContainsChildMors(company: String.Empty, docEntry: order.DocEntry)

                        ||
                        QueryManager.ExecuteSimpleQuery<int>(
                            string.Empty,
                            "@DORBEFEN_OMAR",
                            "DocEntry",
                            "U_ChildDocEntry",
                            order.DocEntry) != 0

                        ||
                        QueryManager.ExecuteSimpleQuery<int>(
                            string.Empty,
                            "@DORBEFEN_OMAR",
                            "DocEntry",
                            "U_ParentDocEntry",
                            order.DocEntry) != 0)
                    {
                        isChildOrParent = true;
                    }

                    // The question is only asked when there are related orders.
                    if (isChildOrParent && ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResceduleChilds"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == (int)BoMessageBoxResult.mbr_Btn1)
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                // The three COM objects are released in finally, whichever way the method exits.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { resch, uds, dataSource });
            }
        }

        /// <summary>
        /// Loads every order related to currentMOR from the database, adds currentMOR as it is held
        /// in memory, then builds the parent and child structure and sorts it. It copies the input
        /// list into a ScheduleResults, sets static fields on MORScheduleResultsForm, and opens
        /// form "DORBEFEN_MORSEMRESH". It has four progress steps.
        /// </summary>
        private void RescheduleSemiMors(IManufacturingOrder currentMOR)
        {
            // Each step shows "n/4" before it advances, giving 1/4 to 4/4.
            int progressBarMax = 4;
            ProgressBarManager progressBarManager = new ProgressBarManager(
                ConnectionHolder.Application,
                "DORBEFEN_CreateSchedulingReport", // progress bar text
                progressBarMax // maximum progress bar position
            );

            MultiScheduleParameters scheduleParams = new MultiScheduleParameters(String.Empty);

            try
            {
                int progressBarCounter = 0;

                progressBarManager.SetText(string.Format("{0}/{1}", ++progressBarCounter, progressBarMax));
                progressBarManager.NextPosition();

                List<int> allRelationsOfMORDocEntries = (currentMOR as API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor();

                // The current order is left out here so its database copy is not loaded; the
                // in-memory copy is added in step two.
                var numbersToSchedule = allRelationsOfMORDocEntries
                    .Where(x => x != currentMOR.DocEntry)
                    .ToList();

                // Loads all other related orders in one bulk call, keyed by DocEntry.
                var bulkObjects = BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>(string.Empty, ObjectTypes.pf_MO, numbersToSchedule);

                scheduleParams.AddRange(bulkObjects);

                progressBarManager.NextPosition();

                progressBarManager.SetText(string.Format("{0}/{1}", ++progressBarCounter, progressBarMax));
                UDOLogManager.GetLastLogEntry(currentMOR as UDOBean, currentMOR.DocEntry.ToString());
                scheduleParams.Add(currentMOR);
                progressBarManager.NextPosition();

                progressBarManager.SetText(string.Format("{0}/{1}", ++progressBarCounter, progressBarMax));
                // These three calls run in this order: parent links, then lower-level children,
                // then sorting.
                scheduleParams.UpdateParents();
                scheduleParams.CreateLowerlevelChildren();
                scheduleParams.SortMor();
                progressBarManager.NextPosition();

                progressBarManager.SetText(string.Format("{0}/{1}", ++progressBarCounter, progressBarMax));
                ScheduleResults scheduleResults = new ScheduleResults();
                // The results start from the schedule input list itself.
                scheduleResults.Results.AddRange(scheduleParams.InputList); //Start/EndDate
                progressBarManager.NextPosition();

                //schedule:simulate... edit lines only - but connect with open UI (for currentMOR)
                MORScheduleResultsForm.Mode = Mode.SemiCreationUpdate;
                // Set before the form is dispatched below, together with Mode and
                // LockSemiQuantity.
                MORScheduleResultsForm.ResultsToLoad = scheduleResults;
                MORScheduleResultsForm.LockSemiQuantity = false;
            }
            finally
            {
                // The progress bar is stopped and disposed even on failure. A failure then reaches
                // OnFormDataUpdateBefore's catch and cancels the update with its message.
                progressBarManager.Stop();
                progressBarManager.Dispose();
            }

            // Runs only if the preparation above finished without throwing.
            FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
        }

        /// <summary>
        /// Met after add
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An AfterAdd failure is shown and registered, but it does not stop the form being
            // reset below.
            try
            {
                try
                {
                    (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_SynchronizationError"), true, ex);
                }

                //**********************************
                //** czyszczenie User Data Fields
                //**********************************
                UserDataSources uds = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

                // Every user data source is emptied, so nothing typed for the added order stays on
                // the form.
                int IndexMax = uds.Count;
                for (int i = 0; i < IndexMax; i++)
                {
                    uds.Item(i).Value = string.Empty;
                }

                var resch = uds.Item("Resch");

                // "Resch" is set back to "N" after the clearing loop, which had left it empty.
                resch.Value = "N";

                // Clear DataTables
                ManufacturingOrderEventHandler.ClearAllDataTables(businessObjectInfo.CurrentForm);

                // Resets the relations temp data for this order's DocEntry to an empty list.
                FormDataHolder.SetResource("MOR" + udo.DocEntry.ToString(), "TempData", new List<ManufacturingOrderRelationUIModel>());
            }
            finally
            {
            }
        }

        #endregion


        #region Update

        /// <summary>
        /// Met before update
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same flow as the add checks, with a BOM check added first and a possible reschedule
            // before the document is written back.
            try
            {
                //dobieranie danych
                form = businessObjectInfo.CurrentForm;

                try
                {
                    // The form's data tables are saved before the document is read from the form.
                    ManufacturingOrderEventHandler.SaveAllDataTables(form, false);

                    // A new document per update. OnFormDataUpdateAfter reads this instance and the
                    // form stored above.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_MO) as IManufacturingOrder;
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    // The update is refused when the BOM code is empty or points at a BOM for a
                    // different item or revision.
                    if (!IsCorrectBOM(udo))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_IncorrectProcessForceBomForItemAndRevision", udo.U_BOMCode, udo.U_ItemCode, udo.U_Revision));
                        form.Freeze(false);
                        return;
                    }
                    //**********************************************
                    //** REJESTRACJA LINII W ISSUE TYPIE INNYM NIZ : M, B, F ORAZ BATCH/SERIAL
                    //**********************************************

                    string itemNumber = CheckIfInvalidIssueTypeAndReturnItemCode(udo);
                    // Same scrap issue-type rule as in the add path.
                    if (!string.IsNullOrEmpty(itemNumber))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE") + string.Format(" [Item Number:{0}]", itemNumber));
                        form.Freeze(false);
                        return;
                    }

                    // Same phantom prompt as in the add path. Yes explodes, No cancels.
                    if (CheckIfPhantomNeedsToExplode(udo))
                    {
                        int msgResult = 0;
                        msgResult = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_PhantomFoundInMor"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "");
                        if (msgResult == (int)BoMessageBoxResult.mbr_Btn1)
                        {
                            AutoExplode(udo);
                        }
                        if (msgResult == (int)BoMessageBoxResult.mbr_Btn2)
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MOR_PleaseExplodeAllPhantomsManually"));
                            form.Freeze(false);
                            return;
                        }
                    }

                    //obsługa recalc
                    if (CheckIfReshcedule(form, udo))
                    {
                        RescheduleSemiMors(udo);
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateMOWasAbortedScheduling"));
                        return;
                    }

                    // A failed load shows the error and cancels the update, but the method still
                    // goes on to set "Load" below.
                    if (!((udo) as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }

                    try
                    {
                        // Sets "Load" to "8". If reading the item throws, a short-number source of
                        // size 5 is added first and then set.
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "8";
                    }
                }
                catch (NotValidItemException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    form.Freeze(false);
                }
                catch(OperationResourceInvalidCycleValueException ex)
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
                    SetBubbleEvent(false, (ex.Message));
                    form.Freeze(false);
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// Checking if item Revision is valid
        /// </summary>
        /// <param name="udo"></param>
        /// <returns></returns>
        private bool IsCorrectBOM(IManufacturingOrder udo)
        {
            if (string.IsNullOrEmpty(udo.U_BOMCode))
            {
                return false;
            }
            QueryManager qMng = new QueryManager();
            qMng.SimpleTableName = "@DORBEFEN_OBOM";
            qMng.SetSimpleResultFields("U_ItemCode", "U_Revision");
            qMng.SetSimpleWhereFields("Code");

            using (CylaLia.Core.DI.Database.CTRecordset rs = qMng.ExecuteSimpleParameters(string.Empty, udo.U_BOMCode))
            {
                string bomItem = rs.Fields.Item("U_ItemCode").Value;
                string bomRevision = rs.Fields.Item("U_Revision").Value;
                if (bomItem.Equals(udo.U_ItemCode) && bomRevision.Equals(udo.U_Revision))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Met after update
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on udo and form from OnFormDataUpdateBefore. If no update-before has run,
            // form is null.
            try
            {
                // An AfterUpdate failure is shown and registered, and the form refresh below still
                // runs.
                try
                {
                    (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_SynchronizationError"), true, ex);
                }

                (udo as API.Documents.ManufacturingOrder.ManufacturingOrder).LoadToFormWithourRefreshingComboBoxes(form);
                // The document is written back to the form every time, but revisions are enabled
                // or disabled only after a successful update.
                if (businessObjectInfo.ActionSuccess)
                {
                    (udo as API.Documents.ManufacturingOrder.ManufacturingOrder).EnableDisableRevisions(form, udo.U_Status, true);
                }
                // "Load" is set to "8" again, so it matches the value set before the update.
                form.DataSources.UserDataSources.Item("Load").Value = "8";
                // The entry rows are not saved: the next operation shown gives them again, as after a Find.
                form.DataSources.UserDataSources.Item("LoadedL").Value = "N";
                // Resets the relations temp data for this order to an empty list.
                FormDataHolder.SetResource("MOR" + udo.DocEntry.ToString(), "TempData", new List<ManufacturingOrderRelationUIModel>());
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// Met before remove
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Loads the document from the form and cancels the delete with its error text when
            // CanDelete returns false. The form is unfrozen in finally on every path.
            try
            {
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;

                try
                {
                    frm.Freeze(true);

                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_MO) as IManufacturingOrder;

                    (udo as UIUDOBean).LoadFromForm(frm);

                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            finally
            {
            }
        }

        #endregion

        #region LoadForm

        /// <summary>
        /// Met before load
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            finally
            {
            }
        }

        /// <summary>
        /// Met after load
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a record loads, this rebuilds the document from the form and pushes it back.
            // It clears three data tables, sets the form mode, applies status rules, refreshes
            // revision choices, fills the relation user data sources and sets the bin cell
            // editability. Errors are shown on the status bar; the load itself is not undone.
            try
            {
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;

                // These COM objects are read before the try so the finally block can release them.
                Items items = frm.Items;
                SAPbouiCOM.Item item = items.Item("Items");
                Matrix mtxItems = item.Specific as Matrix;
                Columns cols = mtxItems.Columns;

                try
                {
                    frm.Freeze(true);

                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_MO) as IManufacturingOrder;

                    //** ładowanie danych z formularza do struktury
                    (udo as UIUDOBean).LoadFromForm(frm);

                    (udo as IUIManufacturingOrder).LoadToFormAferDataEvent(frm);

                    //**********************
                    //** czyszczenie DataTables
                    //**********************

                    DataSource dataSources = frm.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    // The three grids are cleared, so data from the previous record is not shown.
                    dataTables.Item("OprRscGrdDT").Rows.Clear();
                    dataTables.Item("ResPropDT").Rows.Clear();
                    dataTables.Item("OperPrpDT").Rows.Clear();

                    //**************************************
                    //** ustawienie trybu okna na OK_Mode
                    //**************************************

                    if (frm.Mode != BoFormMode.fm_VIEW_MODE) 
                    {
                        frm.Mode = BoFormMode.fm_OK_MODE;
                    }

                    //**************************************
                    //** ustawienie możliwość edytowania i kasowania lini
                    //** warunek Statusu MOR
                    //**************************************

                    ManufacturingOrderStatus status = udo.U_Status;

                    
                    // Status-based enabling runs only for users without read-only permission on
                    // "DORBEFEN_OMOR". Read-only users keep the form as it is.
                    if (!CylaLia.Core.DI.Queries.Query.Queries.HasReadOnlyPerrmissionForForm(string.Empty, CylaLia.Core.Connection.ConnectionHolder.Company.UserSignature, "DORBEFEN_OMOR"))
                    {
                        API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(frm, status, true);
                        (udo as IUIManufacturingOrder).EnableDisableRevisions(frm, status, true);
                    }

                    //**********************
                    //**dodanie do comboxa revision aktuyalnych wartisci
                    //**********************
                    API.Documents.ManufacturingOrder.ManufacturingOrder.UIRefreshRevisionCombobox(frm);
                    //****************************
                    //*** resch/ parent / morRel
                    //****************************
                    var uds = dataSources.UserDataSources;
                    // Both flags start at "N" for each loaded record.
                    uds.Item("Resch").Value = "N";
                    uds.Item("LoadedL").Value = "N";
                    UserDataSource parent = uds.Item("parentUDS");
                    // Reads U_ParentMorDocNum of the order whose DocEntry is this one. The int
                    // result is stored as text in "parentUDS".
                    string parentNumberCurrent = QueryManager.ExecuteSimpleQuery<int>(string.Empty,
                               "@DORBEFEN_OMOR"
                               , "U_ParentMorDocNum", "DocEntry"
                               , udo.DocEntry).ToString();
                    parent.Value = parentNumberCurrent;

                    // "morRelDS" is "N" only when the relations table has no row with this order
                    // as child and none with it as parent; otherwise it is "Y".
                    uds.Item("morRelDS").Value = (string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(string.Empty
                        , "@DORBEFEN_OMAR", "Code", "U_ChildDocEntry", udo.DocEntry)) 
                        && string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(string.Empty
                        , "@DORBEFEN_OMAR"
                        , "Code", "U_ParentDocEntry", udo.DocEntry)))
                        ? "N" : "Y"; ;

                    // Stays 0 when "col_bin" is not found. The colIndex > 0 check then skips the
                    // cell setup, which would also happen if "col_bin" were the first column.
                    int colIndex = 0;
                    for (int i = 0; i < cols.Count; i++)
                    {
                        if (cols.Item(i).UniqueID == "col_bin")
                        {
                            colIndex = i;
                            break;
                        }
                    }
                    if (colIndex > 0)
                    {
                        Dictionary<int, Dictionary<int, List<Tuple<string, object>>>> matrixCells = new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();
                        // Matrix rows are counted from 1, one row per item line in document order.
                        int row = 1;
                        foreach (IManufacturingOrderItems line in udo.Items)
                        {
                            // Lines with issue type "M", in any case, get a read-only bin cell;
                            // all other lines get an editable one. Lines M then B make row 1
                            // read-only and row 2 editable.
                            if (line.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                            {
                                Dictionary<int, List<Tuple<string, object>>> column = new Dictionary<int, List<Tuple<string, object>>>();
                                column.Add(colIndex, new List<Tuple<string, object>> { new Tuple<string, object>("editable", false) });
                                matrixCells.Add(row, column);
                            }
                            else
                            {
                                Dictionary<int, List<Tuple<string, object>>> column = new Dictionary<int, List<Tuple<string, object>>>();
                                column.Add(colIndex, new List<Tuple<string, object>> { new Tuple<string, object>("editable", true) });
                                matrixCells.Add(row, column);
                            }

                            row++;
                        }

                        // All cell settings are applied in one call after the whole map has been
                        // built.
                        FormTools.SetPropertiesForMatrixCells(mtxItems, matrixCells);
                    }

                    //********************************
                    //waliduje na poziomie comboboxow
                    //bo procedury pozwalaja tak czesto na blede cykle wzp
                    ManufacturingOrderEventHandler.MakeOperationLinesDisable(frm);

                    // Linked documents are loaded on every record load, not only when the
                    // Documents tab is opened.
                    CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools.DocumentsTools.LoadLinkedDocuments(frm);
                }
                catch (System.Exception ex)
                {
                    // Any failure during the load setup is only shown as a short status-bar error.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    frm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { cols, mtxItems, item, items });
                }
            }
            finally
            {
            }
        }
        #endregion

        #region HandleEvent

        /// <summary>
        /// Only events from the "DORBEFEN_ManufacOrd" form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ManufacOrd");
        }

        #endregion
    }
}
