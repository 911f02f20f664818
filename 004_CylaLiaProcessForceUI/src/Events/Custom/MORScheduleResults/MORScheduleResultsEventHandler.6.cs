/*
 * Reacts to button and grid-cell presses on the schedule results form once SAP has handled them,
 * choosing a branch by the pressed item's UID and, for grid "9", its column. Every branch except
 * the reschedule and close buttons works on the ScheduleResultModel stored in FormDataHolder under
 * the form's UID with the key "Model", so that model must already be registered for the form. The
 * selectAll and highLightedRows fields carry state between presses. SwitchPanel runs at the end
 * unless a branch returns early, which the "Ok" and report branches can do.
 */
using CylaLia.ProcessForce.Tools.Schedule;
using System;
using System.Collections.Generic;
using System.Drawing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.VisualizeMorRelations;
using System.Linq;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Default;


namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        [Xtrace]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var SortedFormUID = FormUID;
            // Reschedule runs on a thread-pool task that is not awaited, so this handler goes on
            // to the other checks and SwitchPanel while rescheduling is still running. The lambda
            // captures the local copy of the form UID.
            if (itemEvent.ItemUID == "11")
                Task.Run(() =>
                {
                    Reschedule(SortedFormUID);
                });

            if (itemEvent.ItemUID == "VisualBtn")
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    // The visualization form receives every manufacturing relation that
                    // GetAllRelationsRecursive gathers into lstRels, starting from the scheduled
                    // orders.
                    var model = (ScheduleResultModel)FormDataHolder.GetResource(SortedFormUID, "Model");
                    var lstRels = new List<IManufacturingRelations>();
                    GetAllRelationsRecursive(model.Results.Results, ref lstRels);

                    var form = FormDispatcher.Dispatch("DORBEFEN_VisMorRel").LoadForm();
                    var dataTables = form.DataSources.UserDataSources;
                    VisualizeMorRelationsForm.InitializeRelations(form, lstRels);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            // The event row indexes both the "Data" table and Results directly. A cell value of
            // "Y" sets the order to Yes and any other value sets it to No.
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Freeze")
            {
                var SchedForm = itemEvent.CurrentForm;
                var items = SchedForm.Items;
                var dataSource = SchedForm.DataSources;
                var dataTables = dataSource.DataTables;
                var dataTable = dataTables.Item("Data");
                try
                {
                    var selectedRoi = itemEvent.Row;
                    if (selectedRoi >= 0)
                    {
                        var mor = ((ScheduleResultModel)FormDataHolder.GetResource(SortedFormUID, "Model")).Results
                            .Results[selectedRoi];
                        mor.U_Freeze = (dataTable.GetValue("Freeze", selectedRoi) == "Y"
                            ? YesNoType.Yes
                            : YesNoType.No);
                    }
                }
                finally
                {
                    // The finally block releases the COM wrappers even when GetValue or the model
                    // lookup throws.
                    Memory.ReleaseComObject(dataTable, dataTables, dataSource, items);
                }
            }


            // Clicking a row header shades the selected order's related rows in two greys.
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "RowsHeader")
            {
                var grid = (Grid)itemEvent.CurrentForm.Items.Item("9").Specific;
                int selectedRow = itemEvent.Row;
                if (selectedRow >= 0)
                {
                    var model = (ScheduleResultModel)FormDataHolder.GetResource(SortedFormUID, "Model");
                    // GetDataTableRowIndex turns the visible grid row into the data-table row, and
                    // that row is then used as an index into Results.
                    var mor = model.Results.Results[grid.GetDataTableRowIndex(selectedRow)];
                    var children = new List<int>();
                    // Despite its name, the children list collects the grid rows of the selected
                    // order's Parents. IndexOf is zero-based, so adding 1 gives the grid's row
                    // number. An order missing from Results is skipped.
                    foreach (var parent in ((ManufacturingOrder)mor).Parents)
                    {
                        if (model.Results.Results.IndexOf(parent) >= 0)
                            children.Add(model.Results.Results.IndexOf(parent) + 1);
                    }

                    var parentRGBColor = Color.FromArgb(200, 200, 200);
                    // The colour is packed with red in the low byte, then green, then blue. For
                    // 200,200,200 this gives 200 + 51200 + 13107200 = 13158600.
                    int parentColor = parentRGBColor.R | (parentRGBColor.G << 8) | (parentRGBColor.B << 16);

                    foreach (var item in children)
                        grid.CommonSetting.SetRowBackColor(item, parentColor);

                    var parents = new List<int>();
                    // Despite its name, this list collects the orders whose own Parents contain
                    // the selected order. Their rows are IndexOf + 1, the same numbering as the
                    // list above.
                    foreach (var child in model.Results.Results.Where(p =>
                                 ((ManufacturingOrder)p).Parents.Any(r => r == mor)))
                    {
                        parents.Add(model.Results.Results.IndexOf(child) + 1);
                    }

                    var chilrenRGBColor = Color.FromArgb(240, 240, 240);
                    // For 240,240,240 the same packing gives 240 + 61440 + 15728640 = 15790320, a
                    // lighter grey than the one used above.
                    int childrenColor = (chilrenRGBColor.R | (chilrenRGBColor.G << 8) | (chilrenRGBColor.B << 16));

                    foreach (var item in parents)
                        grid.CommonSetting.SetRowBackColor(item, childrenColor);

                    // The shared field keeps every shaded row and also the selected row. The
                    // selected row is taken from the event row + 1, not from a Results index.
                    highLightedRows = children.Concat(parents).ToList()
                        .Concat(new List<int> { itemEvent.Row + 1 }).ToList();
                }
            }


            if (itemEvent.ItemUID == "LockQty")
            {
                var model = (ScheduleResultModel)FormDataHolder.GetResource(SortedFormUID, "Model");
                // Reading the form into the model and then writing it straight back makes the form
                // show whatever the model derives from the locked quantities.
                model.LoadFromForm(itemEvent.CurrentForm);
                model.LoadToForm(itemEvent.CurrentForm);
            }

            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Create")
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    // A press on a data row flags only that order. The model then re-reads the
                    // form without refreshing its data and updates the created state at that
                    // data-table position.
                    if (itemEvent.Row >= 0)
                    {
                        var model = ((ScheduleResultModel)FormDataHolder.GetResource(SortedFormUID, "Model"));
                        var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                        var grid = (Grid)itemEvent.CurrentForm.Items.Item("9").Specific;
                        int selectedRow = grid.GetDataTableRowIndex(itemEvent.Row);
                        var isCreated = dataTable.GetValue("Create", selectedRow) == "Y";
                        ((ManufacturingOrder)model.Results.Results[selectedRow]).Create = isCreated;
                        model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                        model.ChangeCreatedAtPos(selectedRow, dataTable);
                    }

                    else if (itemEvent.Row == -1 && itemEvent.ItemUID.Equals("9"))
                    {
                        var currentForm = itemEvent.CurrentForm;
                        if (itemEvent.Row == -1 && itemEvent.ColUID.Equals("Create"))
                        {
                            // A press on the header row (-1) toggles every row. Starting from
                            // false, the first click fills "Y" and sets selectAll to true, and the
                            // next click fills "N" and sets it back to false.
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


            if (itemEvent.ItemUID == "Ok")
            {
                var model = (ScheduleResultModel)FormDataHolder.GetResource(SortedFormUID, "Model");
                model.LoadFromForm(itemEvent.CurrentForm);

                var datasources = itemEvent.CurrentForm.DataSources;
                var dataTables = datasources.DataTables;
                var dataTable = dataTables.Item("Data");

                try
                {
                    // When the orders to create leave orphans, the user is asked first. Button 1
                    // ("Yes") checks all the parents they need, while "No" returns before anything
                    // is saved, and the finally block still releases the COM objects.
                    if (!model.ValidateCretedOrphans(dataTable))
                    {
                        if ((ConnectionHolder.Application as IApplication).MessageBox(
                                Translation.GetTranslatedMessage("DORBEFEN_OrphanMors"),
                                1,
                                Translation.GetTranslatedMessage("Yes"),
                                Translation.GetTranslatedMessage("No"),
                                ""
                                ) == 1)
                        {
                            model.SetCheckedToAllNeededParents(dataTable);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(dataTable, dataTables, datasources);
                }

                var lstNewEntries = new List<int>();

                // When the "Transact" user data source is "Y", Add gets true for its second
                // argument. It returns the DocEntries it created through lstNewEntries. On failure
                // the error is shown, but the steps after it still run.
                var result = model.Add(out lstNewEntries,
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("Transact").Value == "Y");
                if (!result.Success)
                    ExceptionHandler.RegisterErrorAndDisplay(result, true);

                // Because the catch blocks swallow every exception, a parent form that has been
                // closed or a missing item does not stop the results from being reloaded below.
                if (model.IsFromSalesOrder)
                {
                    try
                    {
                        var schedulerForm = itemEvent.CurrentForm;
                        // The parent form is selected so that menu "1304" acts on it, and then
                        // focus returns to the scheduler form.
                        ConnectionHolder.Application.Forms.Item(model.parentOMRPFormID).Select();
                        ConnectionHolder.Application.Menus.Item("1304").Activate();
                        schedulerForm.Select();
                    }
                    catch
                    {
                        // ignored
                    }
                }
                else if (model.IsFromMrp)
                {
                    try
                    {
                        var mrpform = ConnectionHolder.Application.Forms.Item(model.parentOMRPFormID);
                        var matrix = (Matrix)mrpform.Items.Item("3").Specific;
                        var datatable = mrpform.DataSources.DataTables.Item("OrdRecDT");
                        var iproducts = datatable.Rows;
                        // Rows for the MRP references now created are disposed from the
                        // recommendation table, and the matrix then reloads from that table.
                        Events.Custom.MRP.OrderRecommendation.OrderRecommendationEventHandler
                            .DisposeCreatedOrders(datatable, model.CreatedMrpReferences, true);
                        matrix.LoadFromDataSource();
                    }
                    catch
                    {
                        // ignored
                    }
                }

                if (result.Success)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"),
                        BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                }

                // Each newly created order is reloaded by its DocEntry, so the model holds the
                // values that were saved.
                foreach (var singleDocEntry in lstNewEntries)
                {
                    ((IUDOBean)(model.Results.Results.Where(p => p.DocEntry == singleDocEntry))
                        .FirstOrDefault()).GetByKey(singleDocEntry.ToString());
                }

                // Parent links are rebuilt and the orders are re-sorted on the refreshed list, and
                // that list replaces Results before the form is redrawn.
                var moParam = new MultiScheduleParameters(string.Empty);
                moParam.InputList = model.Results.Results;
                moParam.UpdateParents();
                moParam.SortMor();
                model.Results.Results = moParam.InputList;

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
                // This branch looks the model up by CurrentForm.UniqueID rather than by the
                // captured UID. It does nothing when no load report model is attached.
                var model = ((ScheduleResultModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model"));

                if (model.loadReportModel != null)
                {
                    itemEvent.CurrentForm.Freeze(true);

                    // When the filter inputs fail to load from the form, the grid is cleared and
                    // the form is unfrozen. The handler then returns, so SwitchPanel is skipped.
                    if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm))
                    {
                        model.loadReportModel.ClearGrid(itemEvent.CurrentForm);
                        SetBubbleEvent(true);
                        itemEvent.CurrentForm.Freeze(false);
                        return;
                    }

                    // Resources are taken from the scheduled orders and also from the database for
                    // their DocEntries. The out arguments fill the model's period start and end
                    // fields.
                    model.loadReportModel.LoadResourcesFromSchedulingModel(model.Results.Results);
                    model.loadReportModel.GetResourcesFromDb(model.Results.Results.Select(x => x.DocEntry).ToList(),
                        out model.loadReportModel.startOfPeriodForDbResources,
                        out model.loadReportModel.endOfPeriodForDbResources);

                    model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);

                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            if (itemEvent.ItemUID == "byRscOpt" || itemEvent.ItemUID == "byGrpOpt")
            {
                var model = ((ScheduleResultModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model"));

                if (model.loadReportModel != null)
                {
                    itemEvent.CurrentForm.Freeze(true);

                    // Switching between the resource and group options only re-validates the
                    // inputs and redraws. It does not reload resources, so the resources loaded by
                    // the last filter are the ones shown.
                    if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm))
                    {
                        model.loadReportModel.ClearGrid(itemEvent.CurrentForm);
                        SetBubbleEvent(true);
                        itemEvent.CurrentForm.Freeze(false);
                        return;
                    }

                    model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);

                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            // SwitchPanel runs after every press that did not return early, whichever branch
            // handled it.
            SwitchPanel(ref itemEvent);
        }
    }
}
