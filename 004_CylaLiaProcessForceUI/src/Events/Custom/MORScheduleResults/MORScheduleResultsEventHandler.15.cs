/*
 * Handles clicks on the schedule results form, with each branch chosen by the pressed item's UID
 * (and, for grid "9", its column UID). Most branches fetch the ScheduleResultModel kept in
 * FormDataHolder under this form's UID and key "Model", so that model is the state shared between
 * this handler's branches and later events. The "Ok" branch validates the ticked orders, adds
 * them, refreshes the form that opened this one, re-reads the added documents, re-sorts the
 * results and redraws the form. Other branches start a background reschedule, open a relations
 * view, shade related grid rows, toggle the Create column, or reload the load report. SwitchPanel
 * runs last for every click that reaches the end.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Forms.Custom.VisualizeMorRelations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The item checks are separate ifs, not else-ifs, but each tests a distinct UID or column,
        /// so one click matches at most one branch. Only the "Ok" branch can return early, which
        /// skips SwitchPanel.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string currentFormUID = FormUID;

            if (itemEvent.ItemUID == "11")
            {
                // The form UID is copied into a local that the lambda captures. Reschedule then
                // runs on a thread-pool task, so this handler returns without waiting for it.
                string formUID = currentFormUID;
                System.Threading.Tasks.Task.Run(() => Reschedule(formUID));
            }

            if (itemEvent.ItemUID == "VisualBtn")
            {
                // The form stays frozen while the relations form is built. The finally block
                // unfreezes it even when a step throws.
                itemEvent.CurrentForm.Freeze(true);

                try { 
                ScheduleResultModel model = (ScheduleResultModel)FormDataHolder.GetResource(currentFormUID, "Model");

                var list = new List<IManufacturingRelations>();

                // The list is passed by ref and filled from the model's results before the
                // visualization form is loaded.
                GetAllRelationsRecursive(model.Results.Results, ref list);

                // The relations form is created first, and InitializeRelations then fills it from
                // the collected list.
                var form = FormDispatcher.Dispatch("DORBEFEN_VisMorRel").LoadForm();

                var matrix = form.DataSources.UserDataSources;

                VisualizeMorRelationsForm.InitializeRelations(form, list);

                }catch(Exception ex)
                {
                    // Any failure while building the view is reported and displayed through
                    // ExceptionHandler rather than thrown on to the caller.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            // Clicking a row header shades that order's parents and children in the grid.
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "RowsHeader")
            {
                var grid = itemEvent.CurrentForm.Items.Item("9").Specific as Grid; 

                    var rowNr = itemEvent.Row;

                    // Row is negative for a header click, and those clicks are ignored here. The
                    // grid row is mapped to its data-table row, as in the Create branch.
                    if (rowNr >= 0)
                    {
                        var model = (ScheduleResultModel)FormDataHolder.GetResource(currentFormUID, "Model");

                        var mor = model.Results.Results[grid.GetDataTableRowIndex(rowNr)];

                        var listOfParentsRows = new List<int>();

                        foreach (var item in ((ManufacturingOrder)mor).Parents)
                        {
                            // A parent not in the results is skipped. Otherwise the +1 maps a
                            // list index to a grid row. For
                            // example, a parent at index 2 is painted on grid row 3.
                            if (model.Results.Results.IndexOf(item) >= 0) listOfParentsRows.Add(model.Results.Results.IndexOf(item)+1);
                        }

                        var color = Color.FromArgb(200, 200, 200);

                        // The colour is packed with red in the low byte, green in the next byte
                        // and blue in the third. For 200,200,200 that gives 200 + 51200 + 13107200
                        // = 13158600, the darker grey used for parents.
                        var rgb = color.R | (color.G << 8) | (color.B << 16);

                        foreach (var item in listOfParentsRows)
                        {
                            grid.CommonSetting.SetRowBackColor(item, rgb);
                        }

                        var listOfChildRows = new List<int>();

                        // The children are the results whose Parents contain the clicked order.
                        // Each child is shaded at its results index plus one, the same mapping
                        // used for parents.
                        foreach (var item in model.Results.Results.Where(p => ((ManufacturingOrder)p).Parents.Any(r => r == mor)))
                        {
                            listOfChildRows.Add(model.Results.Results.IndexOf(item) + 1 );
                        }

                        var color7 = Color.FromArgb(240, 240, 240);

                        // For 240,240,240 the packed value is 240 + 61440 + 15728640 = 15790320, a
                        // lighter grey that tells children apart from parents.
                        var rgb7 = color7.R | (color7.G << 8) | (color7.B << 16);

                        foreach (var item in listOfChildRows)
                        {
                            grid.CommonSetting.SetRowBackColor(item, rgb7);
                        }

                    // Remembers the painted rows and the clicked row, 1-based as the grid's
                    // settings count them, so they can be reset later.
                    highLightedRows = listOfParentsRows.Concat((listOfChildRows).ToList()).ToList().Concat(new List<int> { itemEvent.Row + 1 }).ToList();

                }
            }

                // The model reads the form and then writes itself back, so the form is redrawn
                // from the model as it stands after that read.
                if (itemEvent.ItemUID == "LockQty")
                {
                    var model = (ScheduleResultModel)FormDataHolder.GetResource(currentFormUID, "Model");

                    model.LoadFromForm(itemEvent.CurrentForm);

                    model.LoadToForm(itemEvent.CurrentForm);
                }

                // The nested braces only add scopes. Inside them the form is frozen, and the
                // finally block unfreezes it on every path.
                if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Create")
                {
                    {
                        {
                            {
                                {
                                    {
                                        itemEvent.CurrentForm.Freeze(true);
                                        try
                                        {
                                            // A data-row click updates the Create flag of that one
                                            // order. A header click, handled below, updates the
                                            // whole column.
                                            if (itemEvent.Row >= 0)
                                            {
                                                var model = (ScheduleResultModel)FormDataHolder.GetResource(currentFormUID, "Model");

                                                var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                                                // The grid row is mapped to its data-table row,
                                                // which is also the index into Results. The Create
                                                // value is read at that data-table row.
                                                var row = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                                                ((ManufacturingOrder)model.Results.Results[row]).Create = Convert.ToString(dt.GetValue("Create", row)) == "Y";

                                                // After the flag is set, the model rereads the form
                                                // without refreshing its data. ChangeCreatedAtPos is
                                                // then given the same row and data table.
                                                model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);

                                                model.ChangeCreatedAtPos(row, dt);
                                            }
                                            else if (itemEvent.Row == -1 && itemEvent.ItemUID.Equals("9"))
                                            {
                                                var form = itemEvent.CurrentForm;
                                                if (itemEvent.Row == -1 && itemEvent.ColUID.Equals("Create"))
                                                {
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
                                        finally
                                        {
                                            itemEvent.CurrentForm.Freeze(false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (itemEvent.ItemUID == "Ok")
                {
                    var model = (ScheduleResultModel)FormDataHolder.GetResource(currentFormUID, "Model");
                    // The form is read into the model before the orphan check, so the check sees
                    // the user's current ticks.
                    model.LoadFromForm(itemEvent.CurrentForm);
                    var ds = itemEvent.CurrentForm.DataSources;
                    var dts = ds.DataTables;
                    var dt = dts.Item("Data");
                    try
                    {
                        // If the check fails, answering the first button ("Yes") ticks every
                        // parent the ticked orders need. Answering "No" returns at once, so
                        // nothing is added and SwitchPanel is skipped.
                        if (!model.ValidateCretedOrphans(dt))
                        {
                            if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_OrphanMors"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                            {
                                model.SetCheckedToAllNeededParents(dt);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    finally
                    {
                        // The data table, the collection and the data sources are released in a
                        // finally block, so this also happens on the early return.
                        Memory.ReleaseComObject(new object[] { dt, dts, ds });
                    }

                

                List<int> listedDocEntries = new List<int>();

                // Passing "Y" from the "Transact" user data source sends true as the second
                // argument. Add returns the DocEntries it produced through listedDocEntries.
                var result = model.Add(out listedDocEntries, itemEvent.CurrentForm.DataSources.UserDataSources.Item("Transact").Value == "Y");

                if (!result.Success)
                {
                    // On failure only the first error is shown. The refresh steps below still run.
                    ConnectionHolder.Application.StatusBar.SetText(result.Errors.First().Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }

                if (model.IsFromSalesOrder)
                {
                    try
                    {
                        var activeForm = itemEvent.CurrentForm;
                        // The parent form is selected, menu "1304" is activated while that form is
                        // active, and then this form is selected again. Any exception in these
                        // steps is caught and ignored.
                        ConnectionHolder.Application.Forms.Item(model.parentOMRPFormID).Select();
                        ConnectionHolder.Application.Menus.Item("1304").Activate();
                        activeForm.Select();
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (model.IsFromMrp)
                {
                    try
                    {
                        var form = ConnectionHolder.Application.Forms.Item(model.parentOMRPFormID);

                        var matrix = form.Items.Item("3").Specific as SAPbouiCOM.Matrix;

                        var dataTable = form.DataSources.DataTables.Item("OrdRecDT");

                        var inputSettings = dataTable.Rows;

                        // The MRP recommendation table is given the created references through
                        // DisposeCreatedOrders. The matrix is then reloaded from its data source
                        // so it shows the changed rows. Exceptions here are also ignored.
                        CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation.OrderRecommendationEventHandler.DisposeCreatedOrders(dataTable, model.CreatedMrpReferences, true);

                        matrix.LoadFromDataSource();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (result.Success)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                }

                // Each returned DocEntry re-reads its matching result through GetByKey, so the
                // in-memory orders match what was stored.
                foreach (var singleDocEntry in listedDocEntries)
                {
                    model.Results.Results.Where(p => p.DocEntry == singleDocEntry).FirstOrDefault().GetByKey(singleDocEntry.ToString());
                }

                // The results are passed through MultiScheduleParameters so that UpdateParents and
                // SortMor run on them. The reordered InputList then replaces the results before
                // the form is redrawn.
                var multiParams = new MultiScheduleParameters(string.Empty);
                multiParams.InputList = model.Results.Results;
                multiParams.UpdateParents();
                multiParams.SortMor();
                model.Results.Results = multiParams.InputList;

                model.LoadToForm(itemEvent.CurrentForm);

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
                    // This branch finds the model by the form's UniqueID instead of the FormUID
                    // parameter. It does nothing when there is no load report model.
                    var model = (ScheduleResultModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");

                    if (model.loadReportModel != null)
                    {
                        itemEvent.CurrentForm.Freeze(true);

                        // When LoadFromForm returns false, SetBubbleEvent(true) is called. The
                        // loading steps below run in either case.
                        if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm))
                        {
                            this.SetBubbleEvent(true);
                        }

                        try
                        {
                        model.loadReportModel.LoadResourcesFromSchedulingModel(model.Results.Results);
                        // Resources are first taken from the scheduled results. They are then
                        // fetched from the database for the results' DocEntries, and the period
                        // start and end come back through out parameters into fields of
                        // loadReportModel.
                        model.loadReportModel.GetResourcesFromDb(model.Results.Results.Select(x => x.DocEntry).ToList(), out model.loadReportModel.startOfPeriodForDbResources, out model.loadReportModel.endOfPeriodForDbResources);

                        model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);

                        }
                        finally
                        {
                        // This unfreeze is in a finally block, so an exception above does not
                        // leave the form frozen.
                        itemEvent.CurrentForm.Freeze(false);
                        }
                    }

                }
                // Switching between the resource and group options rereads the input settings and
                // redraws the report from data already loaded, without going to the database.
                if (itemEvent.ItemUID == "byRscOpt" || itemEvent.ItemUID == "byGrpOpt" )
                {
                var model = (ScheduleResultModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");

                if (model.loadReportModel != null)
                {
                    itemEvent.CurrentForm.Freeze(true);
                    if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm))
                    {
                        this.SetBubbleEvent(true);
                    }

                    model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);

                    itemEvent.CurrentForm.Freeze(false);
                }
            }

                // SwitchPanel runs after every branch above, and also for clicks that matched none
                // of them.
                SwitchPanel(ref itemEvent);
            
        }
    }
}
