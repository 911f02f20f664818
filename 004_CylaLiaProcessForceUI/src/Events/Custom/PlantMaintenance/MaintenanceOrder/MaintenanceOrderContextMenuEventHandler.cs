/*
 * Handles menu and context-menu clicks on the maintenance order form "DORBEFEN_MainOrd", in a
 * before stage and an after stage of each click. In the after stage, grid row adds and deletes are
 * routed by the grid ID inside the menu UID. Each grid handler reads the whole order from the form
 * into a maintenance-order document, changes one line collection, writes the document back and
 * reloads the affected grid. Other commands load document series, duplicate the order, start an
 * issue for maintenance, open reading tools, or build an inventory adjustment in two stages that
 * share the static AdjustDocumentDetails values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment.HelpStructures;
using CylaLia.ProcessForce.API.Actions.CreatePickOrderForMaintenanceIssue;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using static CylaLia.ProcessForce.API.Queries.Query;
using CheckpointsData = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointsData;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Helpers;
using BoFormMode = SAPbouiCOM.BoFormMode;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    /// <summary>
    /// Handles context-menu clicks only on forms of type "DORBEFEN_MainOrd".
    /// </summary>
    [EnableEvent("DORBEFEN_MainOrd")]
    internal class MaintenanceOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the platform handles the command. The outer finally releases the form
        /// wrapper taken from the event whatever branch runs, and menu IDs other than the two cases
        /// pass through untouched.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    // For "1281" the series combo "SeriesCmb" gets the view-mode series list of
                    // "DORBEFEN_MainOrd" before the platform acts. The inner finally releases the
                    // list, combo, item and item collection in the reverse of the order they were
                    // fetched, and the outer finally unfreezes the form even if loading fails.
                    case "1281":
                        try
                        {
                            form.Freeze(true);
                            var items = form.Items;
                            SAPbouiCOM.Item ComboItem = items.Item("SeriesCmb");
                            SAPbouiCOM.ComboBox Combobox = ((SAPbouiCOM.ComboBox)(ComboItem.Specific));
                            SAPbouiCOM.ValidValues validValues = Combobox.ValidValues;
                            try
                            {
                                validValues.LoadSeries("DORBEFEN_MainOrd", SAPbouiCOM.BoSeriesMode.sf_View);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(validValues);
                                Memory.ReleaseComObject(Combobox);
                                Memory.ReleaseComObject(ComboItem);
                                Memory.ReleaseComObject(items);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    // Only prepares the adjustment: it resets and sets the static
                    // AdjustDocumentDetails flags and memos, and may stop the event when the user
                    // declines. The adjustment itself is created under the same menu ID in
                    // OnMenuClickAfter.
                    case "DORBEFEN_MOR_Documents_Adjustment":
                        PrepareInventoryAdjustment(form);
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the platform has handled the command. The first switch acts on fixed menu
        /// IDs. The second switch then asks MatrixContextMenuManager whether the UID is a grid row
        /// add or delete, so one click passes through both switches. The outer finally releases the
        /// form wrapper.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    // "1282" is the platform's Add command. After the form enters add mode, the
                    // add-mode series list is loaded. The default series and its next number are
                    // then written into header row 0 of "@DORBEFEN_OMTR", and the route grids of the
                    // order shown before are emptied.
                    case "1282":
                        try
                        {

                            form.Freeze(true);
                            var items = form.Items;
                            SAPbouiCOM.Item ComboItem = items.Item("SeriesCmb");
                            SAPbouiCOM.ComboBox Combobox = ((SAPbouiCOM.ComboBox)(ComboItem.Specific));
                            SAPbouiCOM.ValidValues validValues = Combobox.ValidValues;
                            SAPbouiCOM.DataSource dt = form.DataSources;
                            SAPbouiCOM.DBDataSources dbDataSources = dt.DBDataSources;
                            SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("@DORBEFEN_OMTR");
                            try
                            {
                                validValues.LoadSeries("DORBEFEN_MainOrd", SAPbouiCOM.BoSeriesMode.sf_Add);

                                int newSource = 0;
                                int IDSource = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(""), "DORBEFEN_MainOrd", ref newSource);
                                dbDataSource.SetValue("Series", 0, IDSource.ToString());
                                dbDataSource.SetValue("DocNum", 0, newSource.ToString());
                                MaintenanceOrderEventHandler.ClearMaterialListDataSourcess(form);
                                MaintenanceOrderEventHandler.ClearCurrentTablesAndMatrixes(form);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dbDataSource);
                                Memory.ReleaseComObject(dbDataSources);
                                Memory.ReleaseComObject(dt);
                                Memory.ReleaseComObject(validValues);
                                Memory.ReleaseComObject(Combobox);
                                Memory.ReleaseComObject(ComboItem);
                                Memory.ReleaseComObject(items);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    // The shown order is read into oldOne before any other form opens. A fresh
                    // "DORBEFEN_MainOrd" form is then loaded and put into add mode before its own
                    // data is read. This means mordData comes from the new form in add mode, and
                    // DuplicateMaintenaceOrder copies from oldOne into it.
                    case "DORBEFEN_Duplicate":
                        IMaintenanceOrder oldOne = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                        oldOne.LoadFromForm(form);                        
                        var newFormType = FormDispatcher.Dispatch("DORBEFEN_MainOrd");
                        Form newForm = newFormType.LoadForm();
                        try
                        {
                            newForm.Freeze(true);
                            newForm.Mode = BoFormMode.fm_ADD_MODE;
                            IMaintenanceOrder mordData = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                            mordData.LoadFromForm(newForm);
                            MaintenanceOrderUITools.DuplicateMaintenaceOrder(oldOne, mordData);
                            mordData.LoadToForm(newForm);
                            // SetSeries gives the copy the default series and its next number. Any
                            // exception it throws is caught and dropped, so the copy still opens
                            // and keeps whatever series LoadToForm left on it.
                            try
                            {
                                SetSeries(newForm);
                            }
                            catch
                            {

                            }
                            // Once the copy is on the new form, its material lists and current
                            // grids are emptied, the material template combo is filled from
                            // mordData and route material access is set. Only after all of that is
                            // the source form closed.
                            MaintenanceOrderEventHandler.ClearMaterialListDataSourcess(newForm);
                            MaintenanceOrderEventHandler.ClearCurrentTablesAndMatrixes(newForm);
                            MaintenanceOrderEventHandler.LoadMaterialTemplatesComboValues(newForm, mordData);
                            MaintenanceOrderUITools.SetRouteMaterialListAccess(newForm);
                            form.Close();
                            Memory.ReleaseComObject(form);
                        }
                        finally
                        {
                            // The new form is unfrozen and released even if a step fails, but the
                            // source form is closed only when every step in the try block has
                            // completed.
                            newForm.Freeze(false);
                            Memory.ReleaseComObject(newForm);
                        }
                        break;
                    case "DORBEFEN_MaintenanceOrderIssueToMaintenance":
                        CreateIssueForMaintenance(menuEvent.CurrentForm);
                        break;
                    // Creates the adjustment that PrepareInventoryAdjustment set up in the before
                    // stage under this same menu ID.
                    case "DORBEFEN_MOR_Documents_Adjustment":
                        this.CreateInventoryAdjustment(form);
                        break;
                    case "DORBEFEN_MaintainableItem_CreateMeterReading":
                        // The reading commands pass the form, the menu ID and the reading data
                        // held by MaintenanceOrderContextMenuInitializer on to
                        // PlantMaintenanceTools; the history command uses the inspection data as
                        // well.
                        PlantMaintenanceTools.MeterReading(menuEvent.CurrentForm, menuEvent.MenuUID, MaintenanceOrderContextMenuInitializer.MeterReadingsData);
                        break;
                    case "DORBEFEN_MaintainableItem_CreateInspectionReading":
                        PlantMaintenanceTools.InspectionReading(menuEvent.CurrentForm, menuEvent.MenuUID, MaintenanceOrderContextMenuInitializer.InspectionReadingsData);
                        break;
                    case "DORBEFEN_MaintainableItem_ShowRecordsHistory":
                        // When OpenReadingHistory returns false, the event is marked not to bubble
                        // on.
                        if (!PlantMaintenanceTools.OpenReadingHistory(menuEvent.CurrentForm, menuEvent.MenuUID, MaintenanceOrderContextMenuInitializer.InspectionReadingsData))
                        {
                            SetBubbleEvent(false);
                        }
                        break;
                }
                // This runs for every menu ID, including the ones handled above. Event types other
                // than Add and Delete match neither case and do nothing.
                switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        {
                            // The grid ID is the text between the first and the last '|' of the
                            // menu UID. For a UID such as "X|CheckMtx|5", IndexOf gives 1 and
                            // LastIndexOf gives 10, so Substring(2, 8) yields "CheckMtx".
                            var uid = menuEvent.MenuUID.Substring(menuEvent.MenuUID.IndexOf('|') + 1, menuEvent.MenuUID.LastIndexOf('|') - (menuEvent.MenuUID.IndexOf('|') + 1));

                            switch (uid)
                            {
                                case "CheckMtx":
                                    this.AddRowOnChecklistGrid(menuEvent);
                                    break;

                                case "RouteTasks":
                                    this.AddRowOnRouteTasksGrid(menuEvent);
                                    break;

                                case "RouteCheck":
                                    this.AddRowOnRouteCheclistGrid(menuEvent);
                                    break;

                                case "CurrMat":
                                    this.AddRowOnRouteMaterialGrid(menuEvent);
                                    break;

                                case "CurrTools":
                                    this.AddRowOnRouteToolsGrid(menuEvent);
                                    break;

                                default:
                                    // Grids without a handler of their own go to the generic
                                    // MatrixContextMenuManager.AddRow with a newly created
                                    // maintenance-order document, and the stored context-menu row
                                    // data is disposed afterwards. The named cases above do not
                                    // call DisposeContextMenu.
                                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder));
                                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);//dispose context menu row data
                                    break;
                            }
                            break;
                        }
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        {
                            // Same grid-ID extraction as for Add. Delete has extra cases for the
                            // task grid "DORBEFEN_MTR1" and the route template grid "DORBEFEN_MTR8".
                            var uid = menuEvent.MenuUID.Substring(menuEvent.MenuUID.IndexOf('|') + 1, menuEvent.MenuUID.LastIndexOf('|') - (menuEvent.MenuUID.IndexOf('|') + 1));
                            switch (uid)
                            {
                                case "DORBEFEN_MTR1":
                                    this.DelRowOnTasksGrid(menuEvent);
                                    break;
                                case "CheckMtx":
                                    this.DelRowOnChecklistGrid(menuEvent);
                                    break;
                                case "DORBEFEN_MTR8":
                                    this.DelRowOnRouteTemplatesGrid(menuEvent);
                                    break;
                                case "RouteTasks":
                                    this.DelRowOnRouteTasksGrid(menuEvent);
                                    break;
                                case "RouteCheck":
                                    this.DelRowOnRouteCheclistGrid(menuEvent);
                                    break;

                                case "CurrMat":
                                    this.DelRowOnRouteMaterialGrid(menuEvent);
                                    break;
                                case "CurrTools":
                                    this.DelRowOnRouteToolsGrid(menuEvent);
                                    break;
                                default:
                                    // As for Add, any other grid uses the generic DeleteRow with a
                                    // new maintenance-order document, followed by
                                    // DisposeContextMenu.
                                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder));
                                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);//dispose context menu row data
                                    break;
                            }
                            break;
                        }
                }                
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }                        
        }

        private void SetSeries(Form form)
        {
            var items = form.Items;
            SAPbouiCOM.Item ComboItem = items.Item("SeriesCmb");
            SAPbouiCOM.ComboBox Combobox = ((SAPbouiCOM.ComboBox)(ComboItem.Specific));
            SAPbouiCOM.ValidValues validValues = Combobox.ValidValues;
            SAPbouiCOM.DataSource dt = form.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = dt.DBDataSources;
            SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("@DORBEFEN_OMTR");
            try
            {
                validValues.LoadSeries("DORBEFEN_MainOrd", SAPbouiCOM.BoSeriesMode.sf_Add);

                int newSource = 0;
                int IDSource = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(""), "DORBEFEN_MainOrd", ref newSource);
                dbDataSource.SetValue("Series", 0, IDSource.ToString());
                dbDataSource.SetValue("DocNum", 0, newSource.ToString());
            }
            finally
            {
                Memory.ReleaseComObject(dbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(Combobox);
                Memory.ReleaseComObject(ComboItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Deletes a task line. The grid row from the menu starts at 1 and task lines start at 0,
        /// so a click on grid row 3 gives rowPos 2. The task's U_LineNum is read while the line is
        /// still current and is passed to DeleteChecklistFromUdo, so that call receives the line
        /// number and not the position. Only after that does DelRowAtPos remove the task.
        /// </summary>
        private void DelRowOnTasksGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int rowPos = MatrixContextMenuManager.GetMatrixRowNo(menuEvent) - 1;
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);
                    mtBean.Tasks.SetCurrentLine(rowPos);

                    int currentTaskRow = mtBean.Tasks.U_LineNum;

                    MaintenanceOrderTools.DeleteChecklistFromUdo(mtBean, currentTaskRow);

                    mtBean.Tasks.DelRowAtPos(rowPos);
                    mtBean.LoadToForm(form);

                    // An order in OK mode that has just been changed is moved to update mode, so
                    // the edit counts as unsaved. A form in add or any other mode keeps its mode.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    // This finally runs after the return above and on any exception. The checklist
                    // grid is therefore always reloaded with rowPos from whatever the form now
                    // holds.
                    MaintenanceOrderUITools.LoadChecklist(form, rowPos, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a copy of the clicked checklist line at that line's position. The grid row is
        /// mapped both to the checklist line position and to its task line position, because the
        /// grid is reloaded with the task position afterwards. All twenty fields are saved into a
        /// CheckpointData holder before AddRowAtPos. They are then assigned to the line the cursor
        /// is on after the insert, which carries over the same task link, sequence, codes and
        /// status.
        /// </summary>
        private void AddRowOnChecklistGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                // What is typed in the grids is taken into the order first, as a press in them takes it.
                MaintenanceOrderUITools.UpdateUdoFromVirtualGrids(form);
                int checklistEventRow = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                int checkbookRowPosition = MaintenanceOrderUITools.GetCheckListUdoRowNum(form, checklistEventRow);
                int taskPos = MaintenanceOrderUITools.GetTaskUdoRowNum(form, checklistEventRow);

                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);

                    mtBean.Checklists.SetCurrentLine(checkbookRowPosition);

                    var tmpChecklistRow = new CheckpointsData.CheckpointData();

                    tmpChecklistRow.TaskLineNum = mtBean.Checklists.U_TaskLineNum;
                    tmpChecklistRow.Sequence = mtBean.Checklists.U_Sequence;
                    tmpChecklistRow.CheckCode = mtBean.Checklists.U_CheckCode;
                    tmpChecklistRow.CheckScope = mtBean.Checklists.U_CheckScope;
                    tmpChecklistRow.Type = mtBean.Checklists.U_Type;
                    tmpChecklistRow.RequiredEntry = mtBean.Checklists.U_RequiredEntry;
                    tmpChecklistRow.Done = mtBean.Checklists.U_Done;
                    tmpChecklistRow.MeterType = mtBean.Checklists.U_MeterType;
                    tmpChecklistRow.MICode = mtBean.Checklists.U_MICode;
                    tmpChecklistRow.AspectPointId = mtBean.Checklists.U_AspectPointId;
                    tmpChecklistRow.AspectPointDescription = mtBean.Checklists.U_AspectPointDescription;
                    tmpChecklistRow.MethodCode = mtBean.Checklists.U_MethodCode;
                    tmpChecklistRow.Condition = mtBean.Checklists.U_Condition;
                    tmpChecklistRow.FollowUp = mtBean.Checklists.U_FollowUp;
                    tmpChecklistRow.SourceFollowUp = mtBean.Checklists.U_SourceFollowUp;
                    tmpChecklistRow.MemoFollowUp = mtBean.Checklists.U_MemoFollowUp;
                    tmpChecklistRow.Remarks = mtBean.Checklists.U_Remarks;
                    tmpChecklistRow.TemplateMO = mtBean.Checklists.U_TemplateMO;
                    tmpChecklistRow.MainOrderStatus = mtBean.Checklists.U_MainOrderStatus;
                    tmpChecklistRow.MainOrderPriority = mtBean.Checklists.U_MainOrderPriority;

                    mtBean.Checklists.AddRowAtPos(checkbookRowPosition);

                    mtBean.Checklists.U_TaskLineNum = tmpChecklistRow.TaskLineNum;
                    mtBean.Checklists.U_Sequence = tmpChecklistRow.Sequence;
                    mtBean.Checklists.U_CheckCode = tmpChecklistRow.CheckCode;
                    mtBean.Checklists.U_CheckScope = tmpChecklistRow.CheckScope;
                    mtBean.Checklists.U_Type = tmpChecklistRow.Type;
                    mtBean.Checklists.U_RequiredEntry = tmpChecklistRow.RequiredEntry;
                    mtBean.Checklists.U_Done = tmpChecklistRow.Done;
                    mtBean.Checklists.U_MeterType = tmpChecklistRow.MeterType;
                    mtBean.Checklists.U_MICode = tmpChecklistRow.MICode;
                    mtBean.Checklists.U_AspectPointId = tmpChecklistRow.AspectPointId;
                    mtBean.Checklists.U_AspectPointDescription = tmpChecklistRow.AspectPointDescription;
                    mtBean.Checklists.U_MethodCode = tmpChecklistRow.MethodCode;
                    mtBean.Checklists.U_Condition = tmpChecklistRow.Condition;
                    mtBean.Checklists.U_FollowUp = tmpChecklistRow.FollowUp;
                    mtBean.Checklists.U_SourceFollowUp = tmpChecklistRow.SourceFollowUp;
                    mtBean.Checklists.U_MemoFollowUp = tmpChecklistRow.MemoFollowUp;
                    mtBean.Checklists.U_Remarks = tmpChecklistRow.Remarks;
                    mtBean.Checklists.U_TemplateMO = tmpChecklistRow.TemplateMO;
                    mtBean.Checklists.U_MainOrderStatus = tmpChecklistRow.MainOrderStatus;
                    mtBean.Checklists.U_MainOrderPriority = tmpChecklistRow.MainOrderPriority;

                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadChecklist(form, taskPos, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Removes one checklist line. The task position is computed before the try so that the
        /// finally can reload that task's checklist grid even if the delete throws. The checklist
        /// line position is looked up from the same grid row inside the try.
        /// </summary>
        private void DelRowOnChecklistGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int checklistEventRow = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int taskPos = MaintenanceOrderUITools.GetTaskUdoRowNum(form, checklistEventRow);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);
                    int tmpRow = MaintenanceOrderUITools.GetCheckListUdoRowNum(form, checklistEventRow);
                    mtBean.Checklists.DelRowAtPos(tmpRow);

                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadChecklist(form, taskPos, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Removes a route template line. Grid row n maps to line n-1, as for tasks. This method
        /// makes no DelRowAtPos call: the removal is left to DeleteRouteTemplateFromUdo, which
        /// receives the template's U_LineNum rather than its position.
        /// </summary>
        private void DelRowOnRouteTemplatesGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int rowPos = MatrixContextMenuManager.GetMatrixRowNo(menuEvent) - 1;
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);
                    mtBean.RouteMaintenanceOrders.SetCurrentLine(rowPos);

                    int curRouteTemplateLine = mtBean.RouteMaintenanceOrders.U_LineNum;

                    MaintenanceOrderTools.DeleteRouteTemplateFromUdo(mtBean, curRouteTemplateLine);

                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    // The route task grid is reloaded with rowPos. The route checklist grid is
                    // reloaded with -1 and true, whereas the other handlers pass false.
                    MaintenanceOrderUITools.LoadRouteTasks(form, rowPos, false);
                    MaintenanceOrderUITools.LoadRouteChecklist(form, -1, true);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a copy of the clicked route task line at its position. The clicked grid row is
        /// converted into a route task line position and into the position of its route template
        /// line. The six saved fields, including U_MainOrderLineNo, are then assigned to the line
        /// the cursor holds after AddRowAtPos.
        /// </summary>
        private void AddRowOnRouteTasksGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                // What is typed in the grids is taken into the order first, as a press in them takes it.
                MaintenanceOrderUITools.UpdateUdoFromVirtualGrids(form);
                int eventRowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int curRowNum = MaintenanceOrderUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, eventRowNo);
                int curMatrixRow = MaintenanceOrderUITools.GetRouteTeplatesUdoRowNum(form, eventRowNo);                
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);
                    mtBean.RouteTasks.SetCurrentLine(curRowNum);

                    int tmpMainOrderLineNo = mtBean.RouteTasks.U_MainOrderLineNo;
                    string tmpTaskCode = mtBean.RouteTasks.U_TaskCode;
                    string tmpTaskName = mtBean.RouteTasks.U_TaskName;
                    string tmpTrade = mtBean.RouteTasks.U_Trade;
                    TimeSpan tmpEstimatedDuration = mtBean.RouteTasks.U_EstimatedDuration;
                    int tmpPeopleRequired = mtBean.RouteTasks.U_PeopleRequired;

                    mtBean.RouteTasks.AddRowAtPos(curRowNum);

                    mtBean.RouteTasks.U_MainOrderLineNo = tmpMainOrderLineNo;
                    mtBean.RouteTasks.U_TaskCode = tmpTaskCode;
                    mtBean.RouteTasks.U_TaskName = tmpTaskName;
                    mtBean.RouteTasks.U_Trade = tmpTrade;
                    mtBean.RouteTasks.U_EstimatedDuration = tmpEstimatedDuration;
                    mtBean.RouteTasks.U_PeopleRequired = tmpPeopleRequired;                    
                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    // The route task grid is rebuilt first, and only then is eventRowNo mapped
                    // again. The route checklist is therefore loaded for the task found in the
                    // rebuilt grid, not for the task found before the insert.
                    MaintenanceOrderUITools.LoadRouteTasks(form, curMatrixRow, false);
                    int newRow = MaintenanceOrderUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, eventRowNo);
                    MaintenanceOrderUITools.LoadRouteChecklist(form, newRow , true);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Deletes a route task line. Its U_LineNum is read and handed to
        /// DeleteRouteChecklistFromUdo while the task line still exists, and only then does
        /// DelRowAtPos remove the task at curRowNum.
        /// </summary>
        private void DelRowOnRouteTasksGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int eventRowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int curRowNum = MaintenanceOrderUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, eventRowNo);
                int curMatrixRow = MaintenanceOrderUITools.GetRouteTeplatesUdoRowNum(form, eventRowNo);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);

                    mtBean.RouteTasks.SetCurrentLine(curRowNum);

                    int curRouteTaskLine = mtBean.RouteTasks.U_LineNum;
                   
                    MaintenanceOrderTools.DeleteRouteChecklistFromUdo(mtBean, curRouteTaskLine);

                    
                    mtBean.RouteTasks.DelRowAtPos(curRowNum);

                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadRouteTasks(form, curMatrixRow, false);
                    // As after an insert, the grid row is mapped again after the rebuild, so the
                    // route checklist follows whichever task now sits at eventRowNo.
                    int newRow = MaintenanceOrderUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, eventRowNo);
                    MaintenanceOrderUITools.LoadRouteChecklist(form, newRow, true);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a copy of the clicked route checklist line, using the same CheckpointData holder
        /// as the task checklist but with the route fields. U_RouteTaskLineNum travels in
        /// TaskLineNum, and Aspect, AspectDescription, PointType and PointTypeDescription take the
        /// place of the aspect point fields.
        /// </summary>
        private void AddRowOnRouteCheclistGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int matrixEventRow = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int udoRow = MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(form, matrixEventRow);
                // parentRow is the route task line that owns the clicked checklist row. The
                // finally reloads the route checklist grid with it.
                int parentRow = MaintenanceOrderUITools.GetRouteTasksUdoRowNumFromRouteChecklistMatrix(form, matrixEventRow);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);

                    mtBean.RouteChecklists.SetCurrentLine(udoRow);

                    CheckpointsData.CheckpointData tmpChecklistRow = new CheckpointsData.CheckpointData();

                    tmpChecklistRow.TaskLineNum = mtBean.RouteChecklists.U_RouteTaskLineNum;
                    tmpChecklistRow.Sequence = mtBean.RouteChecklists.U_Sequence;
                    tmpChecklistRow.CheckCode = mtBean.RouteChecklists.U_CheckCode;
                    tmpChecklistRow.CheckScope = mtBean.RouteChecklists.U_CheckScope;
                    tmpChecklistRow.Type = mtBean.RouteChecklists.U_Type;
                    tmpChecklistRow.RequiredEntry = mtBean.RouteChecklists.U_RequiredEntry;
                    tmpChecklistRow.Done = mtBean.RouteChecklists.U_Done;
                    tmpChecklistRow.MeterType = mtBean.RouteChecklists.U_MeterType;
                    tmpChecklistRow.MICode = mtBean.RouteChecklists.U_MICode;
                    tmpChecklistRow.Aspect = mtBean.RouteChecklists.U_Aspect;
                    tmpChecklistRow.AspectDescription = mtBean.RouteChecklists.U_AspectDescription;
                    tmpChecklistRow.PointType = mtBean.RouteChecklists.U_PointType;
                    tmpChecklistRow.PointTypeDescription = mtBean.RouteChecklists.U_PointTypeDescription;
                    tmpChecklistRow.FollowUp = mtBean.RouteChecklists.U_FollowUp;
                    tmpChecklistRow.SourceFollowUp = mtBean.RouteChecklists.U_SourceFollowUp;
                    tmpChecklistRow.MemoFollowUp = mtBean.RouteChecklists.U_MemoFollowUp;
                    tmpChecklistRow.Remarks = mtBean.RouteChecklists.U_Remarks;
                    tmpChecklistRow.TemplateMO = mtBean.RouteChecklists.U_TemplateMO;
                    tmpChecklistRow.MainOrderStatus = mtBean.RouteChecklists.U_MainOrderStatus;
                    tmpChecklistRow.MainOrderPriority = mtBean.RouteChecklists.U_MainOrderPriority;

                    mtBean.RouteChecklists.AddRowAtPos(udoRow);

                    mtBean.RouteChecklists.U_RouteTaskLineNum = tmpChecklistRow.TaskLineNum;
                    mtBean.RouteChecklists.U_Sequence = tmpChecklistRow.Sequence;
                    mtBean.RouteChecklists.U_CheckCode = tmpChecklistRow.CheckCode;
                    mtBean.RouteChecklists.U_CheckScope = tmpChecklistRow.CheckScope;
                    mtBean.RouteChecklists.U_Type = tmpChecklistRow.Type;
                    mtBean.RouteChecklists.U_RequiredEntry = tmpChecklistRow.RequiredEntry;
                    mtBean.RouteChecklists.U_Done = tmpChecklistRow.Done;
                    mtBean.RouteChecklists.U_MeterType = tmpChecklistRow.MeterType;
                    mtBean.RouteChecklists.U_MICode = tmpChecklistRow.MICode;
                    mtBean.RouteChecklists.U_Aspect = tmpChecklistRow.Aspect;
                    mtBean.RouteChecklists.U_AspectDescription = tmpChecklistRow.AspectDescription;
                    mtBean.RouteChecklists.U_PointType = tmpChecklistRow.PointType;
                    mtBean.RouteChecklists.U_PointTypeDescription = tmpChecklistRow.PointTypeDescription;
                    mtBean.RouteChecklists.U_FollowUp = tmpChecklistRow.FollowUp;
                    mtBean.RouteChecklists.U_SourceFollowUp = tmpChecklistRow.SourceFollowUp;
                    mtBean.RouteChecklists.U_MemoFollowUp = tmpChecklistRow.MemoFollowUp;
                    mtBean.RouteChecklists.U_Remarks = tmpChecklistRow.Remarks;
                    mtBean.RouteChecklists.U_TemplateMO = tmpChecklistRow.TemplateMO;
                    mtBean.RouteChecklists.U_MainOrderStatus = tmpChecklistRow.MainOrderStatus;
                    mtBean.RouteChecklists.U_MainOrderPriority = tmpChecklistRow.MainOrderPriority;
                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadRouteChecklist(form, parentRow, false);                    
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Removes only the clicked route checklist line, then reloads the route checklist grid
        /// with the owning route task position.
        /// </summary>
        private void DelRowOnRouteCheclistGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int matrixEventRow = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int udoRow = MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(form, matrixEventRow);
                int parentRow = MaintenanceOrderUITools.GetRouteTasksUdoRowNumFromRouteChecklistMatrix(form, matrixEventRow);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);

                    mtBean.RouteChecklists.DelRowAtPos(udoRow);
                    
                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadRouteChecklist(form, parentRow, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Removes the clicked route tool line. The tools grid is reloaded without any parent
        /// position, because LoadRouteTools takes only the form and a flag.
        /// </summary>
        private void DelRowOnRouteToolsGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int menuEventRow = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int udoRow = MaintenanceOrderUITools.GetRouteToolsUdoRowNum(form, menuEventRow);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);

                    mtBean.RouteTools.DelRowAtPos(udoRow);
                    
                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadRouteTools(form, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a copy of the clicked route tool line. The seven saved fields, from
        /// U_MainOrderLineNo to U_Description, are assigned to the line the cursor holds after
        /// AddRowAtPos.
        /// </summary>
        private void AddRowOnRouteToolsGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int eventRowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int curRowNum = MaintenanceOrderUITools.GetRouteToolsUdoRowNum(form, eventRowNo);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);
                    mtBean.RouteTools.SetCurrentLine(curRowNum);

                    int tmpMainOrderLineNo = mtBean.RouteTools.U_MainOrderLineNo;
                    string tmpItemCode = mtBean.RouteTools.U_ItemCode;
                    string tmpItemName = mtBean.RouteTools.U_ItemName;
                    string tmpMICode = mtBean.RouteTools.U_MICode;
                    string tmpMIName = mtBean.RouteTools.U_MIName;
                    string tmpSerialNo = mtBean.RouteTools.U_SerialNo;                    
                    string tmpDescription = mtBean.RouteTools.U_Description;                    

                    mtBean.RouteTools.AddRowAtPos(curRowNum);

                    mtBean.RouteTools.U_MainOrderLineNo = tmpMainOrderLineNo;
                    mtBean.RouteTools.U_ItemCode = tmpItemCode;
                    mtBean.RouteTools.U_ItemName = tmpItemName;
                    mtBean.RouteTools.U_MICode = tmpMICode;
                    mtBean.RouteTools.U_MIName = tmpMIName;
                    mtBean.RouteTools.U_SerialNo = tmpSerialNo;
                    mtBean.RouteTools.U_Description = tmpDescription;

                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadRouteTools(form, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        
        /// <summary>
        /// Removes the clicked route material line, maps the grid row to the materials collection
        /// first, and reloads the materials grid in the finally.
        /// </summary>
        private void DelRowOnRouteMaterialGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int menuEventRow = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int udoRow = MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(form, menuEventRow);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);
                    mtBean.RouteMaterials.DelRowAtPos(udoRow);
                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadRouteMaterials(form, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a copy of the clicked route material line, keeping its order line link, item,
        /// revision, quantity, unit, warehouse and issue type.
        /// </summary>
        private void AddRowOnRouteMaterialGrid(PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int eventRowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int curRowNum = MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(form, eventRowNo);
                try
                {
                    IMaintenanceOrder mtBean = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
                    mtBean.LoadFromForm(form);
                    mtBean.RouteMaterials.SetCurrentLine(curRowNum);

                    int tmpMainOrderLineNo = mtBean.RouteMaterials.U_MainOrderLineNo;
                    string tmpItemCode = mtBean.RouteMaterials.U_ItemCode;
                    string tmpRevisionCode = mtBean.RouteMaterials.U_RevisionCode;
                    double tmpQuantity = mtBean.RouteMaterials.U_Quantity;
                    string tmpUoM = mtBean.RouteMaterials.U_UoM;
                    string tmpWhsCode = mtBean.RouteMaterials.U_WhsCode;
                    string tmpIssueType = mtBean.RouteMaterials.U_IssueType;

                    mtBean.RouteMaterials.AddRowAtPos(curRowNum);

                    mtBean.RouteMaterials.U_MainOrderLineNo = tmpMainOrderLineNo;
                    mtBean.RouteMaterials.U_ItemCode = tmpItemCode;
                    mtBean.RouteMaterials.U_RevisionCode = tmpRevisionCode;
                    mtBean.RouteMaterials.U_Quantity = tmpQuantity;
                    mtBean.RouteMaterials.U_UoM = tmpUoM;
                    mtBean.RouteMaterials.U_WhsCode = tmpWhsCode;
                    mtBean.RouteMaterials.U_IssueType = tmpIssueType;

                    mtBean.LoadToForm(form);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    return;
                }
                finally
                {
                    MaintenanceOrderUITools.LoadRouteMaterials(form, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Creates an issue for maintenance for the order shown on the form; the form data is read
        /// only to obtain its DocEntry for the action. The warning text is set before DoAction, so
        /// it shows while the action runs. On success the new document opens in form "DORBEFEN_24",
        /// and the maintenance order form is reopened with the same DocEntry. On failure nothing
        /// more happens here.
        /// </summary>
        private void CreateIssueForMaintenance(Form form)
        {
            ICreatePickOrderForMaintenanceIssue pickOrder = UdoFactoryClass.CreateAction(string.Empty, ActionType.IssueOfMaintenance);
            var mordData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MaintenanceOrder);
            (mordData as UIUDOBean).LoadFromForm(form);
            pickOrder.AddMaintenanceOrderDocEntry(mordData.DocEntry);

            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_Creating_Items_Issue"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);

            if (pickOrder.DoAction(out object newDocEntry))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_24", newDocEntry.ToString(), ObjectTypes.IssueForProduction);                
                FormOpener.OpenDocumentForm(form, mordData.DocEntry.ToString(), ObjectTypes.MaintenanceOrder);
            }
        }

        /// <summary>
        /// Before stage of the adjustment. The order is loaded with GetByKey using the key in
        /// "DocIdTbx", not read from the form. The method then resets three series flags, finds the
        /// right-clicked documents-grid line, sets flags from the FIFO layer records and operation
        /// types of that line, writes memos with the order's DocNum, and asks whether to choose
        /// series.
        /// </summary>
        private void PrepareInventoryAdjustment(Form form)
        {
            var items = form.Items;
            //DocID textbox retreive
            SAPbouiCOM.Item docIdItem = items.Item("DocIdTbx");
            SAPbouiCOM.EditText docIdTextbox = docIdItem.Specific as SAPbouiCOM.EditText;
            try
            {
                #region ObtainMaintenanceOrder
               
                string uiksKey = docIdTextbox.Value;

                IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MaintenanceOrder) as IMaintenanceOrder;
                maintenanceOrder.GetByKey(uiksKey);
                #endregion                

                #region Get Documents Collection
                // The collection is built before the cursor is set to the clicked line. Building
                // it steps the Documents cursor through every line and leaves it on the last one.
                List<DocumentsRecord> docCollection = GetDocumentsCollection(maintenanceOrder);
                #endregion

                #region SeriesForDocumentsMustBeSetOnFalseForCorrenctionMO
                // The flags are static, so they are reset here first; without the reset, flags
                // from an earlier adjustment would carry over. From here on
                // SetSeriesFlagForAdjustment only turns them on.
                AdjustDocumentDetails.seriesForIssueForProduction = false;
                AdjustDocumentDetails.seriesForReceiptFromProduction = false;
                AdjustDocumentDetails.seriesForJournalEntries = false;
                #endregion

                // The right-clicked matrix row comes from RightClickMenuInfo, and that row's
                // "RowNo" cell is parsed into the same variable. When the cell is not a whole
                // number, the method returns with all flags false, no memos set and no question
                // asked.
                int row = RightClickMenuInfo.Instance.Row;
                SAPbouiCOM.Matrix matrix = items.Item("DORBEFEN_MTR7").Specific as SAPbouiCOM.Matrix;
                if (!int.TryParse((string)matrix.GetCellSpecific("RowNo", row).Value, out row))
                {
                    return;
                }

                maintenanceOrder.Documents.SetCurrentLine(row - 1);
                int documentsRow = maintenanceOrder.Documents.U_OperEntry;

                #region JE FIFOS
                // If the FIFO layer query returns any record for the selected line, the journal
                // entry flag is turned on through type "30".
                CTRecordset costsByTypeJE = this.GetJournalData_CostsByTypeJE(maintenanceOrder);
                try
                {
                    if (costsByTypeJE.RecordCount > 0)
                    {
                        this.SetSeriesFlagForAdjustment("30");
                    }
                }
                finally
                {
                    costsByTypeJE.CleanMemory();
                }
                #endregion

                #region TypesOfFifoLayerByOperationType
                // The same query is read again, this time record by record. A record of type "59"
                // also turns on the journal flag when any Documents line has a U_BaseEntry equal
                // to the selected line's U_OperEntry, and then the type's own flag is set. For
                // example, records "59" and "60" turn on the issue and receipt flags, and the
                // journal flag as well if such a base line exists.
                CTRecordset dataJournal = this.GetJournalData_OperTypes(maintenanceOrder);
                try
                {
                    if (dataJournal.RecordCount > 0)
                    {
                        dataJournal.MoveFirst();
                        while (!dataJournal.EoF)
                        {
                            string operType = Convert.ToString(dataJournal.Fields.Item("U_OperType").Value);

                            if (HasBackflush(documentsRow, operType, docCollection))
                            {
                                this.SetSeriesFlagForAdjustment("30");
                            }

                            this.SetSeriesFlagForAdjustment(operType);
                            dataJournal.MoveNext();
                        }
                    }
                }
                finally
                {
                    dataJournal.CleanMemory();
                }
                #endregion

                #region set description and memo
                // Both memo texts are translated messages that take the order's DocNum as an
                // argument.
                AdjustDocumentDetails.JrnlMemo = Translation.GetTranslatedMessage("DORBEFEN_AdjMaintenanceOrderJournalMemo", maintenanceOrder.DocNum);
                AdjustDocumentDetails.DocMemo = Translation.GetTranslatedMessage("DORBEFEN_AdjMaintenanceOrderJDocumentMemo", maintenanceOrder.DocNum);
                #endregion

                #region SendMessageAboutSeriesForDocuments
                // MessageBox returns the number of the pressed button, counting from 1. Only 1,
                // the "Yes" button, lets the event go on; any other answer stops it.
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CHOOSESERIESFORDOCUMNTS"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") != 1)
                {
                    SetBubbleEvent(false);
                }
                #endregion
            }
            catch (COMException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The text box, its item and the item collection are released together whether the
                // method returns early, completes or throws.
                Memory.ReleaseComObject(docIdTextbox, docIdItem, items);
            }
        }

        /// <summary>
        /// After stage of the adjustment. It reads the right-clicked "RowNo" in the same way and
        /// returns without doing anything when the value is not a number. The order is read from
        /// the form only for its DocEntry and is then loaded again with GetByKey. The selected
        /// Documents line supplies the item, operation entry, line and type passed to the
        /// adjustment action.
        /// </summary>
        private void CreateInventoryAdjustment(Form form)
        {
            int row = RightClickMenuInfo.Instance.Row;
            SAPbouiCOM.Matrix matrix = form.Items.Item("DORBEFEN_MTR7").Specific as SAPbouiCOM.Matrix;
            if (!int.TryParse((string)matrix.GetCellSpecific("RowNo", row).Value, out row))
            {
                return;
            }

            IMaintenanceOrder maintenanceOrder = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder) as IMaintenanceOrder;
            maintenanceOrder.LoadFromForm(form);
            int docEntry = maintenanceOrder.DocEntry;

            maintenanceOrder = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.MaintenanceOrder);
            maintenanceOrder.GetByKey(docEntry.ToString());
            maintenanceOrder.Documents.SetCurrentLine(row - 1);

            string itemCode = maintenanceOrder.Documents.U_ItemCode;
            int operatorEntry = maintenanceOrder.Documents.U_OperEntry;
            int operatorLine = maintenanceOrder.Documents.U_OperLine;
            string docType = maintenanceOrder.Documents.U_OperType;

            ICreateAdjustment action = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreateAdjustment);
            action.MaintenanceOrder = maintenanceOrder;
            action.ItemCode = itemCode;
            action.OperEntry = operatorEntry;
            action.OperLine = operatorLine;

            // Type "59" maps to RIssueForProduction and "60" maps to IIssueForProduction. For any
            // other type AdjustmentType is not assigned here and keeps whatever value the action
            // already holds.
            switch (docType)
            {
                case "59":
                    action.AdjustmentType = AdjustmentEnums.AdjustmentType.RIssueForProduction;
                    break;
                case "60":
                    action.AdjustmentType = AdjustmentEnums.AdjustmentType.IIssueForProduction;
                    break;
            }
            object newDocEntry;
            // On success the order form is reopened with the same DocEntry; on failure a
            // translated error is shown on the status bar.
            if (action.DoAction(out newDocEntry))
            {
                FormOpener.OpenDocumentForm(form, maintenanceOrder.DocEntry.ToString(), ObjectTypes.MaintenanceOrder);
            }
            else
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_MANUFACTURING_ORDER_ADJUSTMENTS_PROCEED");
            }
        }

        /// <summary>
        /// Maps an operation type to the static series flags. "59" and "60" both set the issue and
        /// the receipt flag, "30" sets the journal entry flag, and any other type changes nothing.
        /// Flags are only ever set to true, so across several calls they accumulate until
        /// PrepareInventoryAdjustment resets them.
        /// </summary>
        private void SetSeriesFlagForAdjustment(string documentType)
        {
            switch (documentType)
            {
                case "59":
                case "60":
                    AdjustDocumentDetails.seriesForIssueForProduction = true;
                    AdjustDocumentDetails.seriesForReceiptFromProduction = true;
                    break;
                case "30":
                    AdjustDocumentDetails.seriesForJournalEntries = true;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Runs the FIFO layer query with the order's DocEntry and the current Documents line's
        /// operation entry, type and line, so the caller must position the Documents cursor first.
        /// The caller owns the returned recordset and frees it with CleanMemory.
        /// </summary>
        private CTRecordset GetJournalData_OperTypes(IMaintenanceOrder maintenanceOrder)
        {
            int documentEntry = maintenanceOrder.DocEntry;
            int operationEntry = maintenanceOrder.Documents.U_OperEntry;
            string operationType = maintenanceOrder.Documents.U_OperType;
            int operationLine = maintenanceOrder.Documents.U_OperLine;

            return SystemQueries.GetFifoLayersForCorrectionMaintenanceOrder(string.Empty, documentEntry, operationType, operationEntry, operationLine);
        }

        /// <summary>
        /// Runs the same FIFO layer query with the same arguments as GetJournalData_OperTypes. Both
        /// catch blocks rethrow the exception unchanged.
        /// </summary>
        private CTRecordset GetJournalData_CostsByTypeJE(IMaintenanceOrder maintenanceOrder)
        {
            try
            {
                int documentEntry = maintenanceOrder.DocEntry;
                int operationEntry = maintenanceOrder.Documents.U_OperEntry;
                string operationType = maintenanceOrder.Documents.U_OperType;
                int operationLine = maintenanceOrder.Documents.U_OperLine;

                return SystemQueries.GetFifoLayersForCorrectionMaintenanceOrder(string.Empty, documentEntry, operationType, operationEntry, operationLine);
            }
            catch (COMException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for a type "59" operation, and only as soon as one record's
        /// BaseOperationEntry equals operEntry. Any other type, or an empty collection, gives
        /// false. For example, with operEntry 12 and a record whose BaseOperationEntry is 12, type
        /// "59" gives true and type "60" gives false.
        /// </summary>
        private bool HasBackflush(int operEntry, string operType, List<DocumentsRecord> documentsCollection)
        {
            bool backflush = false;
            if (operType == "59")
            {
                foreach (DocumentsRecord item in documentsCollection)
                {
                    if (item.BaseOperationEntry == operEntry)
                    {
                        backflush = true;
                        break;
                    }
                }
            }

            return backflush;
        }

        /// <summary>
        /// Takes a snapshot of every Documents line as a DocumentsRecord by moving the cursor line
        /// by line; with zero lines it returns an empty list. It leaves the cursor on the last
        /// line, so callers must select their own line again afterwards.
        /// </summary>
        private List<DocumentsRecord> GetDocumentsCollection(IMaintenanceOrder maintenanceOrder)
        {
            List<DocumentsRecord> docsRecordCollection = new List<DocumentsRecord>();
            int rowsCount = maintenanceOrder.Documents.Count;

            for (int i = 0; i < rowsCount; i++)
            {
                maintenanceOrder.Documents.SetCurrentLine(i);
                docsRecordCollection.Add(this.GetDocumentsRecord(maintenanceOrder.Documents));
            }

            return docsRecordCollection;
        }

        /// <summary>
        /// Copies the fourteen fields of the Documents line the cursor is on. The U_Base fields
        /// become the BaseOperation values that HasBackflush compares, and the U_Adjust fields
        /// become the AdjustOperation values.
        /// </summary>
        private DocumentsRecord GetDocumentsRecord(IDocument document)
        {
            DocumentsRecord documentsRow = new DocumentsRecord()
            {
                OperationEntry = document.U_OperEntry,
                OperationType = document.U_OperType,
                OperationLine = document.U_OperLine,
                BaseOperationEntry = document.U_BaseEntry,
                BaseOperationType = document.U_BaseType,
                BaseOperationLine = document.U_BaseLine,
                ItemCode = document.U_ItemCode,
                ItemType = document.U_ItemType,
                ItemLine = document.U_ItemLine,
                Quantity = document.U_Quantity,
                WarehouseCode = document.U_WhsCode,
                AdjustOperationEntry = document.U_AdjustEntry,
                AdjustOperationType = document.U_AdjustType,
                AdjustOperationLine = document.U_AdjustLine
            };

            return documentsRow;
        }
    }
}
