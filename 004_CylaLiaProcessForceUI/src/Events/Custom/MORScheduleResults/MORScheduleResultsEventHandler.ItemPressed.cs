/*
 * Handles clicks on the schedule-results form after the platform has processed them, picking the
 * action by the pressed item's ID and, for grid "9", the column. Most branches first fetch the
 * form's ScheduleResultModel from FormDataHolder under the key "Model", so every action works on
 * the same per-form state. Actions include rescheduling, opening a relations view, highlighting
 * parent and child rows, toggling which orders will be created, and saving the orders. Further
 * actions filter or regroup the resource load report and switch tabs. SwitchPanel runs at the end
 * of every call, after whichever branch matched, and releases the form's COM reference when it
 * finishes.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Standard;
using CylaLia.Core.DI.UI;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.Core.Services.Results;
using SAPbouiCOM;
using CylaLia.Core;
using System;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Callbacks;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.Packages.Models.FloatSetting.MORScheduleResult;
using CylaLia.ProcessForce.API.Settings.ProductionPlanning.Scheduling;
using CylaLia.ProcessForce.Models.TransactionScheduling;
using CylaLia.ProcessForce.API.Documents.MachineLog;
using CylaLia.ProcessForce.API.Documents.MachineLog.MachineLogResource;
using CylaLia.ProcessForce.AddOn;
using CylaLia.ProcessForce.Interfaces;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOperation;
using CylaLia.ProcessForce.API.RoundingOperation;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.Utilities.ESS;
using CylaLia.Core.DI.UI.Forms.Attributes.BubbleEvents;
using CylaLia.ProcessForce.SP.Queries;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.ProcessForce.UI.Forms.Custom.MultiScheduling;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.VisualizeMorRelations;
using System.Runtime.Remoting.Messaging;
using CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation;
using IUDO_GanttChart_Tasks;
using IUDO_PertChart_Tasks;
using IUDO_SchedulingWizard_Tasks;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    // the API's order, not the namespace of the order's screens beside this one
    using ManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;

    partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Several independent if blocks can fire on one click, so a grid "9" press on the Create
        /// column skips the row-highlight block but still passes through the later checks and
        /// SwitchPanel.
        /// </summary>
        public override void OnItemPressedAfter(
          string FormUID,
          ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "11")
            {
                // Item "11" hands the whole reschedule to Reschedule; none of the other branches
                // here run for that ID except the final SwitchPanel.
                Reschedule(FormUID, itemEvent);
            }
            else if (itemEvent.ItemUID == "VisualBtn")
            {

                // Freezing stops the form from repainting while the relations form is built, and
                // the finally block below unfreezes it even when an exception is caught and shown.
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");

                    List<IManufacturingRelations> manufacturingOrderList = new List<IManufacturingRelations>();
                    // Fills the list by reference, walking the result orders recursively, so the
                    // relations form gets the whole tree rather than only the top-level results.
                    GetAllRelationsRecursive(model.Results.Results, ref manufacturingOrderList);
                    Form form = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_VisMorRel").LoadForm();
                    var relations = form.DataSources.UserDataSources;
                    VisualizeMorRelationsForm.InitializeRelations(form, manufacturingOrderList);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(errorMessage: ex.Message, interactiveInfo: true, exception: ex);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            // Only a click on the row header of grid "9" highlights relations; a negative row,
            // such as the column title, is ignored by the check below.
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "RowsHeader")
            {
                var grid = itemEvent.CurrentForm.Items.Item("9").Specific as Grid;
                var rowPosition = itemEvent.Row;
                if (rowPosition >= 0)
                {
                    ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                    // The grid row is mapped to its data-table row, which is also the index into
                    // the results list.
                    var morId = model.Results.Results[grid.GetDataTableRowIndex(rowPosition)];
                    var parentRows = new List<int>();
                    // Each result is cast to ManufacturingOrder so its Parents list can be read.
                    foreach (var parent in ((morId as ManufacturingOrder)).Parents)
                    {
                        // A parent not in the results is skipped; found parents are shifted by
                        // one before colouring.
                        if (model.Results.Results.IndexOf(parent) >= 0) parentRows.Add(model.Results.Results.IndexOf(parent) + 1);
                    }
                    var parentColor = System.Drawing.Color.FromArgb(200, 200, 200);
                    // Packs the colour with red in the low byte and blue in the high byte; for
                    // (200, 200, 200) that is 200 + 200×256 + 200×65536 = 13158600.
                    var intParentColor = parentColor.R | (parentColor.G << 8) | (parentColor.B << 16);
                    foreach (var row in parentRows)
                    {
                        grid.CommonSetting.SetRowBackColor(row, intParentColor);
                    }

                    var childRows = new List<int>();
                    // Children are the results whose Parents list contains the clicked order
                    // itself, matched by reference or the type's == operator, not by DocEntry.
                    foreach (var child in model.Results.Results.Where(p => ((p as ManufacturingOrder)).Parents.Any(r => r == morId)))
                    {
                        childRows.Add(model.Results.Results.IndexOf(child) + 1);
                    }

                    var childColor = System.Drawing.Color.FromArgb(240, 240, 240);
                    // Same packing as the parent colour: (240, 240, 240) gives 240 + 61440 +
                    // 15728640 = 15790320, a lighter grey so children stand out from parents.
                    var intChildColor = childColor.R | (childColor.G << 8) | (childColor.B << 16);
                    foreach (var row in childRows)
                    {
                        grid.CommonSetting.SetRowBackColor(row, intChildColor);
                    }
                    // Remembers which rows were coloured, and the clicked row, in the grid
                    // settings' 1-based rows so the highlight can be cleared later.
                    highLightedRows = parentRows.Concat(childRows).ToList().Concat(new List<int> { itemEvent.Row + 1 }).ToList();
                }
            }

            if (itemEvent.ItemUID == "LockQty")
            {
                // Reads the current form values into the model and then writes the model back to
                // the form, so the display reflects the model after LockQty is pressed.
                ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                model.LoadFromForm(itemEvent.CurrentForm);
                model.LoadToForm(itemEvent.CurrentForm);
            }
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Create")
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    // A row of 0 or more is a single checkbox click; -1 is the column title,
                    // handled in the else branch as select or clear all.
                    if (itemEvent.Row >= 0)
                    {
                        ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                        DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                        // The visible grid row is mapped to its data-table row, and that index is
                        // used for both the DataTable and the results list.
                        var gridRow = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                        bool create = dt.GetValue("Create", gridRow) == "Y" ? true : false;
                        (model.Results.Results[gridRow] as ManufacturingOrder).Create = create;

                        // Loads form values without refreshing the data table before
                        // ChangeCreatedAtPos, which works from the same gridRow and dt just read.
                        model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                        model.ChangeCreatedAtPos(gridRow, dt);
                    }
                    else
                    {
                        if (itemEvent.Row == -1 && itemEvent.ItemUID.Equals("9"))
                        {
                            var form = itemEvent.CurrentForm;
                            if (itemEvent.Row == -1)
                            {
                                if (itemEvent.ColUID.Equals("Create"))
                                {
                                    // selectAll records the last bulk action. Starting false, a
                                    // first title click fills every row with "Y" and sets it true,
                                    // and a second click fills "N" and sets it back to false.
                                    if (selectAll)
                                    {
                                        selectAll = !selectAll;
                                        FillColumnRows(itemEvent.ColUID, "N");
                                    }
                                    else
                                    {
                                        FillColumnRows(itemEvent.ColUID, "Y");
                                        selectAll = !selectAll;
                                    }

                                }
                                
                            }
                        }

                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            {
                if (itemEvent.ItemUID == "Ok")
                {
                    ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                    // The model is refreshed from the form before Add, so edits made in the grid
                    // are saved.
                    model.LoadFromForm(itemEvent.CurrentForm);
                    var newOrdersDocEntries = new List<int>();
                    // The Transact user data source chooses the mode Add runs in, and the
                    // DocEntries of the orders it creates come back through the out list.
                    Result result = model.Add(out newOrdersDocEntries, itemEvent.CurrentForm.DataSources.UserDataSources.Item("Transact").Value == "Y");
                    if (!result.Success)
                    {
                        // Only the first error of a failed Add is shown, and the form is left as
                        // it was.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(result.Errors.First().Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                    else
                    {
                        if (model.IsFromSalesOrder)
                        {
                            try
                            {
                                var form = itemEvent.CurrentForm;
                                // Brings the parent form forward, activates menu item "1304" on
                                // it, then reselects this form; any failure here is swallowed so a
                                // successful save still reports success.
                                Core.Connection.ConnectionHolder.Application.Forms.Item(model.parentOMRPFormID).Select();
                                Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Activate();
                                form.Select();
                            }
                            catch
                            {
                            }
                        }
                        else if (model.IsFromMrp)
                        {
                            try
                            {
                                // For an MRP origin, the parent form's "OrdRecDT" table has the
                                // created references removed and matrix "3" is reloaded from it so
                                // it shows the change.
                                var formmrp = Core.Connection.ConnectionHolder.Application.Forms.Item(model.parentOMRPFormID);
                                var matOrec = formmrp.Items.Item("3").Specific as Matrix;
                                var DtOrec = formmrp.DataSources.DataTables.Item("OrdRecDT");
                                var DtColumnsOrec = DtOrec.Rows;
                                OrderRecommendationEventHandler.DisposeCreatedOrders(DtOrec, model.CreatedMrpReferences, true);
                                (matOrec).LoadFromDataSource();
                            }
                            catch
                            {
                            }
                        }
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        foreach (var singleDocEntry in newOrdersDocEntries)
                        {
                            // Each newly created order is reloaded by its DocEntry so the
                            // in-memory result holds the saved document's data.
                            model.Results.Results.Where(p => p.DocEntry == singleDocEntry).FirstOrDefault().GetByKey(singleDocEntry.ToString());
                        }
                        // The results are run through MultiScheduleParameters to rebuild parent
                        // links and re-sort, then the sorted list replaces the model's results
                        // before the form is redrawn.
                        MultiScheduleParameters sParameters = new MultiScheduleParameters(string.Empty);
                        sParameters.InputList = model.Results.Results;
                        sParameters.UpdateParents();
                        sParameters.SortMor();
                        model.Results.Results = sParameters.InputList;
                        model.LoadToForm(itemEvent.CurrentForm);
                    }
                }
                if (itemEvent.ItemUID == "cancel")
                {
                    itemEvent.CurrentForm.Close();
                }
                if (itemEvent.ItemUID == "OkRsLoad")
                {
                    itemEvent.CurrentForm.Close();
                }
                if (itemEvent.ItemUID == "Filter")
                {
                    ScheduleResultModel model = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                    // The load-report actions do nothing until the resource-load tab has created
                    // loadReportModel in SwitchPanel.
                    if (model.loadReportModel != null)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm)) SetBubbleEvent(true);
                            // Filter rebuilds the resources from the scheduled orders, then reads
                            // from the database the resources for those orders' DocEntries, also
                            // getting the period bounds.
                            model.loadReportModel.LoadResourcesFromSchedulingModel(model.Results.Results);
                            model.loadReportModel.GetResourcesFromDb(model.Results.Results.Select(x => x.DocEntry).ToList(), out model.loadReportModel.startOfPeriodForDbResources, out model.loadReportModel.endOfPeriodForDbResources);
                            model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
                if (itemEvent.ItemUID == "byRscOpt" || itemEvent.ItemUID == "byGrpOpt")
                {
                    ScheduleResultModel model = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                    if (model.loadReportModel != null)
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        try
                        {
                            // Switching between the by-resource and by-group options only reloads
                            // the settings and redraws, without the database read that Filter
                            // does.
                            if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm)) SetBubbleEvent(true);
                            model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
                // Called for every item press, so the tab checks inside run whatever branch above
                // matched.
                SwitchPanel(ref itemEvent);
            }
        }
        /// <summary>
        /// Method of switching between tabs
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Pane level 1 shows the schedule tab controls; the freeze around the change stops
                // flicker while items hide and show.
                if (itemEvent.ItemUID == "schTab")
                {
                    form.Freeze(true);
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                if (itemEvent.ItemUID == "rscLoadTab")
                {
                    form.Freeze(true);
                    try
                    {
                        form.PaneLevel = 2;
                        ScheduleResultModel model = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                        // The load report model is created on the first visit to this tab and kept
                        // on the shared model, so later visits and the Filter button reuse it.
                        if (model.loadReportModel == null) model.loadReportModel = new LoadReportModel();
                        model.loadReportModel.LoadResourcesFromSchedulingModel(model.Results.Results);
                        model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // On an error the message is shown in the status bar.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Runs on every call, releasing this method's COM reference to the form whether or
                // not a tab item was pressed.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
