/*
 * Handles context-menu clicks on the form registered under the EnableEvent key below: a Duplicate
 * command, and inserting or deleting rows in its matrices. Each named row handler makes one round
 * trip. It freezes the form, reads it into a fresh MaintenanceOrderTemplate document from
 * UdoFactoryClass, changes one line collection of that document, and writes it back with
 * LoadToForm. It then marks an unchanged form as updated, reloads the grids that show the changed
 * lines, and unfreezes the form. The named insert handlers copy the clicked row into a new line at
 * its position, and grids with no named handler fall back to MatrixContextMenuManager's generic
 * AddRow and DeleteRow.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointsData;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    /// <summary>
    /// The EnableEvent attribute ties this handler to the "DORBEFEN_MainOrdTmp" key, and the base
    /// ApplicationContextMenuEvent supplies the before and after menu callbacks overridden here.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainOrdTmp")]
    class MaintenanceOrderTemplateContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the menu action runs, so the platform's own handling goes ahead
        /// unchanged and all work happens in OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// The Duplicate check and the add/delete dispatch are two independent if-blocks, so a
        /// Duplicate click still falls through to GetContextMenuEventType. Each named grid case
        /// calls one private handler below, and every other grid goes to the generic
        /// MatrixContextMenuManager path.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This form reference is released in the outer finally whichever branch runs. The
            // private handlers each take their own reference from menuEvent.CurrentForm and do not
            // release it.
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                // Duplicate snapshots the current template into a document, switches the form with
                // a menu activation, and then writes the snapshot back for duplication.
                if (menuEvent.MenuUID == "Duplicate")
                {
                    try
                    {
                        form.Freeze(true);
                        IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                        // The form is read before the menu below is activated, so the copied
                        // values reflect the form as the user left it, whatever that activation
                        // later does to its fields.
                        moTemplateDocument.LoadFromForm(form, true);
                        // The mode is set to OK before the menu is activated, so the activation
                        // starts from a form with no pending changes.
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        // This must run after LoadFromForm and before LoadToFormWithDuplicate.
                        // Swapping the order would copy the form's state after the activation
                        // instead of the template the user was looking at.
                        Core.Connection.ConnectionHolder.Application.Menus.Item("1282").Activate();
                        // LoadToFormWithDuplicate, not LoadToForm, writes the snapshot back, so
                        // the form receives it through the duplicate-specific path.
                        moTemplateDocument.LoadToFormWithDuplicate(form);
                    }
                    finally
                    {
                        // The unfreeze sits in its own finally, so a failure in loading or in the
                        // menu activation still leaves the form redrawing.
                        form.Freeze(false);
                    }
                }
                // GetContextMenuEventType is called again in the else-if below, so a click that is
                // neither Add nor Delete runs neither switch and only the Duplicate check above
                // can act.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The grid key is the text between the first and last '|' of the menu UID. For
                    // "X|CheckMtx|Y", IndexOf gives 1 and LastIndexOf gives 10, so the start is 2,
                    // the length is 10 - 2 = 8, and the key is "CheckMtx". With fewer than two '|'
                    // the length comes out as -1 and Substring throws.
                    switch (menuEvent.MenuUID.Substring(menuEvent.MenuUID.IndexOf('|') + 1, menuEvent.MenuUID.LastIndexOf('|') - (menuEvent.MenuUID.IndexOf('|') + 1)))
                    {
                        case "CheckMtx":
                            AddRowOnChecklistGrid(menuEvent);
                            break;
                        case "RouteTasks":
                            AddRowOnRouteTasksGrid(menuEvent);
                            break;
                        case "RouteCheck":
                            AddRowOnRouteCheclistGrid(menuEvent);
                            break;
                        case "CurrMat":
                            AddRowOnRouteMaterialGrid(menuEvent);
                            break;
                        case "CurrTools":
                            AddRowOnRouteToolsGrid(menuEvent);
                            break;
                        // Only this default branch calls DisposeContextMenu. Keys with no case
                        // here, including the two matrix ids handled only on delete, insert
                        // through the generic AddRow with a fresh empty template document.
                        default:
                            MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate));
                            MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                            break;
                    }
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // The key is cut the same way as for Add. The delete switch has two extra
                    // cases, DORBEFEN_MOT1 and DORBEFEN_MOT6, whose deletes also remove dependent
                    // lines.
                    switch (menuEvent.MenuUID.Substring(menuEvent.MenuUID.IndexOf('|') + 1, menuEvent.MenuUID.LastIndexOf('|') - (menuEvent.MenuUID.IndexOf('|') + 1)))
                    {
                        case "DORBEFEN_MOT1":
                            DelRowOnTasksGrid(menuEvent);
                            break;
                        case "CheckMtx":
                            DelRowOnChecklistGrid(menuEvent);
                            break;
                        case "DORBEFEN_MOT6":
                            DelRowOnRouteTemplatesGrid(menuEvent);
                            break;
                        case "RouteTasks":
                            DelRowOnRouteTasksGrid(menuEvent);
                            break;
                        case "RouteCheck":
                            DelRowOnRouteCheclistGrid(menuEvent);
                            break;
                        case "CurrMat":
                            DelRowOnRouteMaterialGrid(menuEvent);
                            break;
                        case "CurrTools":
                            DelRowOnRouteToolsGrid(menuEvent);
                            break;
                        // As on the Add side, the generic DeleteRow gets a newly created template
                        // document, and the context menu is disposed only in this branch.
                        default:
                            MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate));
                            MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                            break;
                    }
                }
            }
            finally
            {
                // The form is released last, after any Duplicate work and any handler call. The
                // handlers have already finished with their own references by this point.
                Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Deletes a task line together with the checklist lines tied to it, then writes the
        /// document back and redraws the checklist grid.
        /// </summary>
        private void DelRowOnTasksGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent) - 1;
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form);
                    moTemplateDocument.Tasks.SetCurrentLine(rowNo);
                    // The task's U_LineNum is read while the line still exists. After DelRowAtPos
                    // the current line is gone and this key could no longer be read.
                    int UdoRowNum = moTemplateDocument.Tasks.U_LineNum;
                    // Dependent checklist lines are removed by the task's U_LineNum before the
                    // task row itself. This way the document never holds checklist lines that
                    // point at a task line that no longer exists.
                    MaintenanceOrderTools.DeleteChecklistFromUdo(moTemplateDocument, UdoRowNum);
                    moTemplateDocument.Tasks.DelRowAtPos(rowNo);
                    // LoadToForm pushes the shortened collections back into the form's data
                    // sources before the mode check.
                    moTemplateDocument.LoadToForm(form);

                    // Only a form in OK mode is switched to update mode, which makes the deletion
                    // count as an unsaved change. A form in any other mode keeps it.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // The checklist grid is reloaded in the finally, so it is redrawn even if the
                    // delete throws. It is passed the same zero-based rowNo used for the Tasks
                    // position.
                    MaintenanceOrderTemplateUITools.LoadChecklist(form, rowNo, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Inserts a copy of the clicked checklist row at its position in the Checklists
        /// collection. Other lines shift down, LineNumber renumbers them, and the grid for the
        /// owning task is redrawn.
        /// </summary>
        private void AddRowOnChecklistGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                // What is typed in the grids is taken into the template first, as a press in them takes it.
                MaintenanceOrderTemplateUITools.UpdateUdoFromVirtualGrids(form);
                // The clicked matrix row is mapped to two values: the checklist line position in
                // the document and the task row whose checklist the grid is showing. Both are read
                // before the document is built.
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int rowNumInUdoClDocument = MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(form, cMatrixRowId);
                int taskRow = MaintenanceOrderTemplateUITools.GetTaskUdoRowNum(form, cMatrixRowId);
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    // Unlike the delete handlers, the add handlers call LoadFromForm with a second
                    // argument of true.
                    moTemplateDocument.LoadFromForm(form, true);
                    moTemplateDocument.Checklists.SetCurrentLine(rowNumInUdoClDocument);
                    // The as-cast returns the same Checklists object typed as Checklist, not a
                    // separate row. Reads and writes through orgCheckPoint therefore act on
                    // whichever line is current at that moment.
                    Checklist orgCheckPoint = moTemplateDocument.Checklists as Checklist;
                    // All fields of the clicked line are buffered here because AddRowAtPos and
                    // LineNumber change the current line and the numbering. Reading after the
                    // insert would pick up the wrong line.
                    CheckpointData dataCheckpoint = new CheckpointData();
                    dataCheckpoint.TaskLineNum = orgCheckPoint.U_TaskLineNum;
                    dataCheckpoint.Sequence = orgCheckPoint.U_Sequence;
                    dataCheckpoint.CheckCode = orgCheckPoint.U_CheckCode;
                    dataCheckpoint.CheckScope = orgCheckPoint.U_CheckScope;
                    dataCheckpoint.Type = orgCheckPoint.U_Type;
                    dataCheckpoint.RequiredEntry = orgCheckPoint.U_RequiredEntry;
                    dataCheckpoint.Done = orgCheckPoint.U_Done;
                    dataCheckpoint.MeterType = orgCheckPoint.U_MeterType;
                    dataCheckpoint.MICode = orgCheckPoint.U_MICode;
                    dataCheckpoint.Aspect = orgCheckPoint.U_Aspect;
                    dataCheckpoint.AspectDescription = orgCheckPoint.U_AspectDescription;
                    dataCheckpoint.PointType = orgCheckPoint.U_PointType;
                    dataCheckpoint.PointTypeDescription = orgCheckPoint.U_PointTypeDescription;
                    dataCheckpoint.FollowUp = orgCheckPoint.U_FollowUp;
                    dataCheckpoint.SourceFollowUp = orgCheckPoint.U_SourceFollowUp;
                    dataCheckpoint.MemoFollowUp = orgCheckPoint.U_MemoFollowUp;
                    dataCheckpoint.Remarks = orgCheckPoint.U_Remarks;
                    dataCheckpoint.TemplateMO = orgCheckPoint.U_TemplateMO;
                    dataCheckpoint.MainOrderStatus = orgCheckPoint.U_MainOrderStatus;
                    dataCheckpoint.MainOrderPriority = orgCheckPoint.U_MainOrderPriority;

                    // The new line goes in at the clicked row's position, and LineNumber then
                    // renumbers the whole collection. The line-number field is therefore never
                    // copied from the buffer.
                    moTemplateDocument.Checklists.AddRowAtPos(rowNumInUdoClDocument);
                    MaintenanceOrderTemplateUITools.LineNumber(moTemplateDocument.Checklists);

                    // The buffered values are written through the same reference, so they land on
                    // the line that is current after the insert and renumbering.
                    orgCheckPoint.U_TaskLineNum = dataCheckpoint.TaskLineNum;
                    orgCheckPoint.U_Sequence = dataCheckpoint.Sequence;
                    orgCheckPoint.U_CheckCode = dataCheckpoint.CheckCode;
                    orgCheckPoint.U_CheckScope = dataCheckpoint.CheckScope;
                    orgCheckPoint.U_Type = dataCheckpoint.Type;
                    orgCheckPoint.U_RequiredEntry = dataCheckpoint.RequiredEntry;
                    orgCheckPoint.U_Done = dataCheckpoint.Done;
                    orgCheckPoint.U_MeterType = dataCheckpoint.MeterType;
                    orgCheckPoint.U_MICode = dataCheckpoint.MICode;
                    orgCheckPoint.U_Aspect = dataCheckpoint.Aspect;
                    orgCheckPoint.U_AspectDescription = dataCheckpoint.AspectDescription;
                    orgCheckPoint.U_PointType = dataCheckpoint.PointType;
                    orgCheckPoint.U_PointTypeDescription = dataCheckpoint.PointTypeDescription;
                    orgCheckPoint.U_FollowUp = dataCheckpoint.FollowUp;
                    orgCheckPoint.U_SourceFollowUp = dataCheckpoint.SourceFollowUp;
                    orgCheckPoint.U_MemoFollowUp = dataCheckpoint.MemoFollowUp;
                    orgCheckPoint.U_Remarks = dataCheckpoint.Remarks;
                    orgCheckPoint.U_TemplateMO = dataCheckpoint.TemplateMO;
                    orgCheckPoint.U_MainOrderStatus = dataCheckpoint.MainOrderStatus;
                    orgCheckPoint.U_MainOrderPriority = dataCheckpoint.MainOrderPriority;

                    // The form receives the collection with the new line before the mode is
                    // flagged for update.
                    moTemplateDocument.LoadToForm(form);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // The checklist grid is reloaded for taskRow, which was read before the
                    // insert, so the grid keeps showing the same task's checklist.
                    MaintenanceOrderTemplateUITools.LoadChecklist(form, taskRow, false);
                }

            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Deletes one checklist line, selected through the clicked matrix row, and then redraws
        /// the checklist grid for the task it belongs to.
        /// </summary>
        private void DelRowOnChecklistGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // The task row is read from the matrix before any change, because the finally
                // block needs it after the line is gone.
                int taskRow = MaintenanceOrderTemplateUITools.GetTaskUdoRowNum(form, cMatrixRowId);
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form);

                    //Load row number from udo for current checkpoint row from matrix
                    int rowNumInUdoClDocument = MaintenanceOrderTemplateUITools.GetCheckListUdoRowNum(form, cMatrixRowId);

                    // Only the checkpoint line is removed. Unlike a task delete, no dependent
                    // lines are looked up first.
                    moTemplateDocument.Checklists.DelRowAtPos(rowNumInUdoClDocument);

                    moTemplateDocument.LoadToForm(form);

                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // Redrawing with the task row captured up front keeps the grid on the same
                    // task even when the deleted line was its last checkpoint.
                    MaintenanceOrderTemplateUITools.LoadChecklist(form, taskRow, false);
                }

            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Deletes a route template by passing its U_LineNum to DeleteRouteTemplateFromUdo, then
        /// redraws the route task and route checklist grids.
        /// </summary>
        private void DelRowOnRouteTemplatesGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent) - 1;
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form);
                    moTemplateDocument.RouteTemplates.SetCurrentLine(rowNo);
                    int UdoRowNum = moTemplateDocument.RouteTemplates.U_LineNum;
                    // No DelRowAtPos follows, unlike the task delete. The document change for the
                    // template line goes through DeleteRouteTemplateFromUdo alone, keyed by the
                    // U_LineNum read just before.
                    MaintenanceOrderTools.DeleteRouteTemplateFromUdo(moTemplateDocument, UdoRowNum);
                    moTemplateDocument.LoadToForm(form);

                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // Both dependent grids are redrawn even on failure. The route task grid gets
                    // the same zero-based rowNo, and the route checklist grid gets -1 instead of a
                    // route task row.
                    MaintenanceOrderTemplateUITools.LoadRouteTasks(form, rowNo, false);
                    MaintenanceOrderTemplateUITools.LoadRouteChecklist(form, -1, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Inserts a copy of the clicked route task line at its position in RouteTasks, renumbers
        /// it, and redraws the route task grid and the route checklist grid below it.
        /// </summary>
        private void AddRowOnRouteTasksGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                // What is typed in the grids is taken into the template first, as a press in them takes it.
                MaintenanceOrderTemplateUITools.UpdateUdoFromVirtualGrids(form);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int rowNumInUdoRtDocument;

                // The clicked matrix row is mapped to the line position inside RouteTasks. The
                // next call maps the same row to the owning route template row, which is later
                // used to redraw the route task grid.
                rowNumInUdoRtDocument = MaintenanceOrderTemplateUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, cMatrixRowId);

                int rowIDInRteMatrix = MaintenanceOrderTemplateUITools.GetRouteTeplatesUdoRowNum(form, cMatrixRowId);
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    // The document is read after UpdateUdoFromVirtualGrids, so the buffered values
                    // include edits typed into the grid but not yet committed.
                    moTemplateDocument.LoadFromForm(form, true);

                    moTemplateDocument.RouteTasks.SetCurrentLine(rowNumInUdoRtDocument);

                    // Six fields are buffered before the insert moves the current line. U_LineNum
                    // is not among them, because LineNumber sets the numbering after the insert.
                    int bufferTemplateLineNo = moTemplateDocument.RouteTasks.U_TemplateLineNo;
                    string bufferTaskCode = moTemplateDocument.RouteTasks.U_TaskCode;
                    string bufferTaskName = moTemplateDocument.RouteTasks.U_TaskName;
                    string bufferTrade = moTemplateDocument.RouteTasks.U_Trade;
                    TimeSpan bufferEstimatedDuration = moTemplateDocument.RouteTasks.U_EstimatedDuration;
                    int bufferPeopleRequired = moTemplateDocument.RouteTasks.U_PeopleRequired;

                    // The copy is placed at the clicked position, pushing the clicked line and
                    // those after it down by one before renumbering.
                    moTemplateDocument.RouteTasks.AddRowAtPos(rowNumInUdoRtDocument);
                    MaintenanceOrderTemplateUITools.LineNumber(moTemplateDocument.RouteTasks);
                    // The buffered fields fill the line that is current after the insert, which
                    // ties the copy to the same U_TemplateLineNo as its source.
                    moTemplateDocument.RouteTasks.U_TemplateLineNo = bufferTemplateLineNo;
                    moTemplateDocument.RouteTasks.U_TaskCode = bufferTaskCode;
                    moTemplateDocument.RouteTasks.U_TaskName = bufferTaskName;
                    moTemplateDocument.RouteTasks.U_Trade = bufferTrade;
                    moTemplateDocument.RouteTasks.U_EstimatedDuration = bufferEstimatedDuration;
                    moTemplateDocument.RouteTasks.U_PeopleRequired = bufferPeopleRequired;

                    moTemplateDocument.LoadToForm(form);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // After the route task grid is redrawn, the matrix row id is mapped to a
                    // document line again. The grid contents have changed, so the value read
                    // before the insert may now be out of date.
                    MaintenanceOrderTemplateUITools.LoadRouteTasks(form, rowIDInRteMatrix, false);

                    int rowNumInRtm = MaintenanceOrderTemplateUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, cMatrixRowId);

                    // The route checklist grid is then reloaded for the route task now sitting at
                    // the clicked matrix row, passing true where the route template reload above
                    // passes false.
                    MaintenanceOrderTemplateUITools.LoadRouteChecklist(form, rowNumInRtm, true);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Deletes a route task line after removing the route checklist lines keyed by its
        /// U_LineNum, then redraws both route grids.
        /// </summary>
        private void DelRowOnRouteTasksGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int rowNumInUdoRtDocument;
                // The document line position and the owning template row are both read from the
                // matrix before the document is changed, for the same reasons as in the insert.
                rowNumInUdoRtDocument = MaintenanceOrderTemplateUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, cMatrixRowId);

                int rowIDInRteMatrix = MaintenanceOrderTemplateUITools.GetRouteTeplatesUdoRowNum(form, cMatrixRowId);

                try
                {

                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form);
                    moTemplateDocument.RouteTasks.SetCurrentLine(rowNumInUdoRtDocument);
                    // U_LineNum is read before DelRowAtPos, since the key is needed to find the
                    // checklist lines that depend on this task.
                    int UdoRowNum = moTemplateDocument.RouteTasks.U_LineNum;
                    // Dependent route checklist lines are removed first, so the document never
                    // keeps checkpoints for a route task that no longer exists.
                    MaintenanceOrderTools.DeleteRouteChecklistFromUdo(moTemplateDocument, UdoRowNum);

                    moTemplateDocument.RouteTasks.DelRowAtPos(rowNumInUdoRtDocument);

                    moTemplateDocument.LoadToForm(form);

                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // Redrawing the route task grid comes first, because the next line reads the
                    // rebuilt matrix to find which route task now occupies the clicked row.
                    MaintenanceOrderTemplateUITools.LoadRouteTasks(form, rowIDInRteMatrix, false);

                    int rowNumInRtm = MaintenanceOrderTemplateUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, cMatrixRowId);
                    // The checklist grid is reloaded for that route task, which is the line that
                    // followed the deleted one whenever such a line exists.
                    MaintenanceOrderTemplateUITools.LoadRouteChecklist(form, rowNumInRtm, true);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Inserts a copy of the clicked route checklist line at its position in RouteChecklists
        /// and redraws the route checklist grid for its route task.
        /// </summary>
        private void AddRowOnRouteCheclistGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                // What is typed in the grids is taken into the template first, as a press in them takes it.
                MaintenanceOrderTemplateUITools.UpdateUdoFromVirtualGrids(form);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int rowNumInUdoClmDocument;

                // The clicked row is mapped to the line position in RouteChecklists and to the
                // route task it belongs to, which the finally block uses to redraw the grid.
                rowNumInUdoClmDocument = MaintenanceOrderTemplateUITools.GetRouteCheckListUdoRowNum(form, cMatrixRowId);

                int rowIDInRtmMatrix = MaintenanceOrderTemplateUITools.GetRouteTasksUdoRowNumFromRouteChecklistMatrix(form, cMatrixRowId);
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form, true);

                    // Unlike the task checklist insert, the fields are read through the interface
                    // with no cast. U_RouteTaskLineNum fills TaskLineNum, so the copy stays
                    // attached to the same route task.
                    moTemplateDocument.RouteChecklists.SetCurrentLine(rowNumInUdoClmDocument);
                    // CheckpointData holds the values across the insert, because the current line
                    // changes when AddRowAtPos and LineNumber run.
                    CheckpointData dataCheckpoint = new CheckpointData();
                    dataCheckpoint.TaskLineNum = moTemplateDocument.RouteChecklists.U_RouteTaskLineNum;
                    dataCheckpoint.Sequence = moTemplateDocument.RouteChecklists.U_Sequence;
                    dataCheckpoint.CheckCode = moTemplateDocument.RouteChecklists.U_CheckCode;
                    dataCheckpoint.CheckScope = moTemplateDocument.RouteChecklists.U_CheckScope;
                    dataCheckpoint.Type = moTemplateDocument.RouteChecklists.U_Type;
                    dataCheckpoint.RequiredEntry = moTemplateDocument.RouteChecklists.U_RequiredEntry;
                    dataCheckpoint.Done = moTemplateDocument.RouteChecklists.U_Done;
                    dataCheckpoint.MeterType = moTemplateDocument.RouteChecklists.U_MeterType;
                    dataCheckpoint.MICode = moTemplateDocument.RouteChecklists.U_MICode;
                    dataCheckpoint.Aspect = moTemplateDocument.RouteChecklists.U_Aspect;
                    dataCheckpoint.AspectDescription = moTemplateDocument.RouteChecklists.U_AspectDescription;
                    dataCheckpoint.PointType = moTemplateDocument.RouteChecklists.U_PointType;
                    dataCheckpoint.PointTypeDescription = moTemplateDocument.RouteChecklists.U_PointTypeDescription;
                    dataCheckpoint.FollowUp = moTemplateDocument.RouteChecklists.U_FollowUp;
                    dataCheckpoint.SourceFollowUp = moTemplateDocument.RouteChecklists.U_SourceFollowUp;
                    dataCheckpoint.MemoFollowUp = moTemplateDocument.RouteChecklists.U_MemoFollowUp;
                    dataCheckpoint.Remarks = moTemplateDocument.RouteChecklists.U_Remarks;
                    dataCheckpoint.TemplateMO = moTemplateDocument.RouteChecklists.U_TemplateMO;
                    dataCheckpoint.MainOrderStatus = moTemplateDocument.RouteChecklists.U_MainOrderStatus;
                    dataCheckpoint.MainOrderPriority = moTemplateDocument.RouteChecklists.U_MainOrderPriority;

                    // The insert and renumbering happen before any field is written, so the
                    // buffered values land on the line that is current afterwards.
                    moTemplateDocument.RouteChecklists.AddRowAtPos(rowNumInUdoClmDocument);
                    MaintenanceOrderTemplateUITools.LineNumber(moTemplateDocument.RouteChecklists);

                    moTemplateDocument.RouteChecklists.U_RouteTaskLineNum = dataCheckpoint.TaskLineNum;
                    // newCheckpoint is the RouteChecklists object itself under the RouteChecklist
                    // type, so these assignments act on the same current line as the
                    // U_RouteTaskLineNum write just above.
                    RouteChecklist newCheckpoint = moTemplateDocument.RouteChecklists as RouteChecklist;
                    newCheckpoint.U_Sequence = dataCheckpoint.Sequence;
                    newCheckpoint.U_CheckCode = dataCheckpoint.CheckCode;
                    newCheckpoint.U_CheckScope = dataCheckpoint.CheckScope;
                    newCheckpoint.U_Type = dataCheckpoint.Type;
                    newCheckpoint.U_RequiredEntry = dataCheckpoint.RequiredEntry;
                    newCheckpoint.U_Done = dataCheckpoint.Done;
                    newCheckpoint.U_MeterType = dataCheckpoint.MeterType;
                    newCheckpoint.U_MICode = dataCheckpoint.MICode;
                    newCheckpoint.U_Aspect = dataCheckpoint.Aspect;
                    newCheckpoint.U_AspectDescription = dataCheckpoint.AspectDescription;
                    newCheckpoint.U_PointType = dataCheckpoint.PointType;
                    newCheckpoint.U_PointTypeDescription = dataCheckpoint.PointTypeDescription;
                    newCheckpoint.U_FollowUp = dataCheckpoint.FollowUp;
                    newCheckpoint.U_SourceFollowUp = dataCheckpoint.SourceFollowUp;
                    newCheckpoint.U_MemoFollowUp = dataCheckpoint.MemoFollowUp;
                    newCheckpoint.U_Remarks = dataCheckpoint.Remarks;
                    newCheckpoint.U_TemplateMO = dataCheckpoint.TemplateMO;
                    newCheckpoint.U_MainOrderStatus = dataCheckpoint.MainOrderStatus;
                    newCheckpoint.U_MainOrderPriority = dataCheckpoint.MainOrderPriority;

                    // The form is updated from the document, and an OK-mode form is then flagged
                    // for update so the copied row counts as an unsaved change.
                    moTemplateDocument.LoadToForm(form);

                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                }
                finally
                {
                    // The route checklist grid is reloaded for the route task found before the
                    // insert, which the new copy shares with its source.
                    MaintenanceOrderTemplateUITools.LoadRouteChecklist(form, rowIDInRtmMatrix, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Deletes one route checklist line and redraws the route checklist grid for the route task
        /// it belonged to.
        /// </summary>
        private void DelRowOnRouteCheclistGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int rowNumInUdoClmDocument;

                rowNumInUdoClmDocument = MaintenanceOrderTemplateUITools.GetRouteCheckListUdoRowNum(form, cMatrixRowId);

                // The route task is read from the matrix while the row still exists, because the
                // finally block needs it once the row is gone.
                int rowIDInRtmMatrix = MaintenanceOrderTemplateUITools.GetRouteTasksUdoRowNumFromRouteChecklistMatrix(form, cMatrixRowId);
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form);
                    // Only this checkpoint line is removed, so its route task and other
                    // checkpoints stay untouched.
                    moTemplateDocument.RouteChecklists.DelRowAtPos(rowNumInUdoClmDocument);

                    moTemplateDocument.LoadToForm(form);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // The route checklist grid is redrawn even if the delete fails, so the matrix
                    // does not keep a stale row.
                    MaintenanceOrderTemplateUITools.LoadRouteChecklist(form, rowIDInRtmMatrix, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Deletes one route tool line chosen through the clicked matrix row, then redraws the
        /// route tools grid.
        /// </summary>
        private void DelRowOnRouteToolsGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // GetRouteToolsUdoRowNum maps the clicked matrix row to the line position in
                // RouteTools before the document is built.
                int UdoRouteToolsRowNum = MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(form, cMatrixRowId);
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form);
                    // The tool line is removed directly. No other collection is keyed to it here,
                    // so nothing else is deleted first.
                    moTemplateDocument.RouteTools.DelRowAtPos(UdoRouteToolsRowNum);

                    moTemplateDocument.LoadToForm(form);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // LoadRouteTools takes no row argument, so the whole route tools grid is
                    // redrawn with false.
                    MaintenanceOrderTemplateUITools.LoadRouteTools(form, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Inserts a copy of the clicked route tool line at its position in RouteTools and redraws
        /// the tools grid.
        /// </summary>
        private void AddRowOnRouteToolsGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                // What is typed in the grids is taken into the template first, as a press in them takes it.
                MaintenanceOrderTemplateUITools.LoadRouteTools(form, true);
                // The matrix row is mapped to a RouteTools position only after the true-flagged
                // LoadRouteTools call above has run.
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                int UdoRouteToolsRowNum = MaintenanceOrderTemplateUITools.GetRouteToolsUdoRowNum(form, cMatrixRowId);

                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form, true);

                    // Seven item fields are buffered before the insert changes the current line.
                    // The line number is left for LineNumber.
                    moTemplateDocument.RouteTools.SetCurrentLine(UdoRouteToolsRowNum);

                    int bufferTemplateLineNo = moTemplateDocument.RouteTools.U_TemplateLineNo;
                    string bufferItemCode = moTemplateDocument.RouteTools.U_ItemCode;
                    string bufferItemName = moTemplateDocument.RouteTools.U_ItemName;
                    string bufferMICode = moTemplateDocument.RouteTools.U_MICode;
                    string bufferMIName = moTemplateDocument.RouteTools.U_MIName;
                    string bufferSerialNo = moTemplateDocument.RouteTools.U_SerialNo;
                    string bufferDescription = moTemplateDocument.RouteTools.U_Description;

                    // The copy goes in at the clicked position, and LineNumber renumbers the
                    // collection before the buffered fields are written.
                    moTemplateDocument.RouteTools.AddRowAtPos(UdoRouteToolsRowNum);
                    MaintenanceOrderTemplateUITools.LineNumber(moTemplateDocument.RouteTools);
                    // CurrTools is the RouteTools object under the RouteTool type, so the writes
                    // go to the line that is current after the insert.
                    RouteTool CurrTools = moTemplateDocument.RouteTools as RouteTool;
                    CurrTools.U_TemplateLineNo = bufferTemplateLineNo;
                    CurrTools.U_ItemCode = bufferItemCode;
                    CurrTools.U_ItemName = bufferItemName;
                    CurrTools.U_MICode = bufferMICode;
                    CurrTools.U_MIName = bufferMIName;
                    CurrTools.U_SerialNo = bufferSerialNo;
                    CurrTools.U_Description = bufferDescription;

                    moTemplateDocument.LoadToForm(form);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // After the copy, the grid is redrawn with false, as in the tools delete.
                    MaintenanceOrderTemplateUITools.LoadRouteTools(form, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Deletes one route material line chosen through the clicked matrix row, then redraws the
        /// materials grid.
        /// </summary>
        private void DelRowOnRouteMaterialGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // Despite its name, UdoRouteToolsRowNum here holds the RouteMaterials position
                // returned by GetRouteMaterialsUdoRowNum.
                int UdoRouteToolsRowNum = MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(form, cMatrixRowId);
                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form);
                    // Only the material line is removed. Nothing else in the document is touched
                    // before the form is reloaded.
                    moTemplateDocument.RouteMaterials.DelRowAtPos(UdoRouteToolsRowNum);

                    moTemplateDocument.LoadToForm(form);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // The materials grid is redrawn with false in the finally, so it matches the
                    // document even if the delete throws.
                    MaintenanceOrderTemplateUITools.LoadRouteMaterials(form, false);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a copy of the clicked route material line at its position in RouteMaterials and
        /// redraws the materials grid.
        /// </summary>
        private void AddRowOnRouteMaterialGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                // What is typed in the grids is taken into the template first, as a press in them takes it.
                MaintenanceOrderTemplateUITools.LoadRouteMaterials(form, true);
                int cMatrixRowId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // The clicked matrix row is mapped to the RouteMaterials position after the
                // true-flagged LoadRouteMaterials call above has run.
                int UdoRouteMaterialsRowNum = MaintenanceOrderTemplateUITools.GetRouteMaterialsUdoRowNum(form, cMatrixRowId);

                try
                {
                    IMaintenanceOrderTemplate moTemplateDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintenanceOrderTemplate);
                    moTemplateDocument.LoadFromForm(form, true);

                    moTemplateDocument.RouteMaterials.SetCurrentLine(UdoRouteMaterialsRowNum);

                    // Item, revision, quantity as a double, unit, warehouse and issue type are
                    // buffered before the insert changes the current line.
                    int bufferTemplateLineNo = moTemplateDocument.RouteMaterials.U_TemplateLineNo;
                    string bufferItemCode = moTemplateDocument.RouteMaterials.U_ItemCode;
                    string bufferRevisionCode = moTemplateDocument.RouteMaterials.U_RevisionCode;
                    double bufferQuantity = moTemplateDocument.RouteMaterials.U_Quantity;
                    string bufferUoM = moTemplateDocument.RouteMaterials.U_UoM;
                    string bufferWhsCode = moTemplateDocument.RouteMaterials.U_WhsCode;
                    string bufferIssueType = moTemplateDocument.RouteMaterials.U_IssueType;

                    // After the insert at the clicked position and the renumbering, the buffered
                    // values are written to the current line. U_UoM alone is set through a
                    // RouteMaterial cast of the same object.
                    moTemplateDocument.RouteMaterials.AddRowAtPos(UdoRouteMaterialsRowNum);
                    MaintenanceOrderTemplateUITools.LineNumber(moTemplateDocument.RouteMaterials);
                    moTemplateDocument.RouteMaterials.U_TemplateLineNo = bufferTemplateLineNo;
                    moTemplateDocument.RouteMaterials.U_ItemCode = bufferItemCode;
                    moTemplateDocument.RouteMaterials.U_RevisionCode = bufferRevisionCode;
                    moTemplateDocument.RouteMaterials.U_Quantity = bufferQuantity;
                    (moTemplateDocument.RouteMaterials as RouteMaterial).U_UoM = bufferUoM;
                    moTemplateDocument.RouteMaterials.U_WhsCode = bufferWhsCode;
                    moTemplateDocument.RouteMaterials.U_IssueType = bufferIssueType;

                    // The updated collection is written back, and an OK-mode form is flagged for
                    // update so the copied line counts as an unsaved change.
                    moTemplateDocument.LoadToForm(form);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // The materials grid is redrawn from the form even if the insert fails, with
                    // false as in the materials delete.
                    MaintenanceOrderTemplateUITools.LoadRouteMaterials(form, false);
                }
            }
            finally
            {
                // Unfreezing in the outer finally lets the form repaint once, after every step of
                // the insert has finished or failed.
                form.Freeze(false);
            }
        }
    }
}
