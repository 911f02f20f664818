/*
 * Responds to combo-box changes on a schedule-results form: the Direction, Priority and Status
 * columns of grid "9", and the period combo "perioCbx". Each grid branch looks up the
 * ScheduleResultModel stored for the form under "Model" and reloads it with
 * LoadFromFormWithoutRefreshingData. It then writes the change into the result at the edited row,
 * which relies on model.Results.Results having the same order as the "Data" table. A period change
 * rebuilds the model's load report. Status edits are checked against the status saved in the
 * database and reverted with a warning when the transition is not allowed.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    #region

    using System;
    using System.Linq;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.Tools.Schedule;
    using SAPbouiCOM;

    #endregion

    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a combo selection is applied, so the "Data" table already holds the new
        /// value. The branches are chosen by item UID, column UID and ItemChanged, and at most one
        /// of them runs per event.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Direction" && itemEvent.ItemChanged)
            {
                // The try/finally releases the freeze even when the lock check returns early or a
                // later call throws.
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var model = (ScheduleResultModel)FormDataHolder.GetResource(FormUID, "Model");
                    // Grid edits reach the model only when LocksemiQuantity is set; otherwise the
                    // new value stays in the grid and the model is left unchanged.
                    if (!model.LocksemiQuantity)
                        return;
                    var dta = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // Converts the grid's visual row into a data table row. The same index then
                    // selects the model result, so a sorted or grouped grid still maps to the
                    // right order.
                    var row = ((Grid)itemEvent.CurrentForm.Items.Item("9").Specific).GetDataTableRowIndex(itemEvent.Row);
                    var direction = (string)dta.GetValue("Direction", row);
                    // The model is refreshed from the form before the row's result is taken, so
                    // the updates below work on current form values.
                    model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                    var mor = model.Results.Results[row];
                    // The direction is applied before the date columns are rewritten, and the date
                    // update below then uses the rewritten values.
                    UpdateDirectionForModel(direction, mor, model, dta);
                    var format = new DateTimeFormattingSapSettings();

                    // Direction "B" copies the required date and time into the scheduled columns.
                    // Any other direction uses the company's current date and time. With
                    // format.h24 set, 14:05 is written as "14:05"; otherwise it is written as
                    // "02:05PM".
                    if (direction == "B")
                    {
                        dta.SetValue("SchDate", row, dta.GetValue("ReqDate", row));
                        dta.SetValue("SchTime", row, dta.GetValue("ReqTime", row));
                    }
                    else
                    {
                        dta.SetValue("SchDate", row, ConnectionHolder.GetCompanyDateTime().ToString("yyyyMMdd"));
                        dta.SetValue("SchTime", row, ConnectionHolder.GetCompanyDateTime().ToString(format.h24 ? "HH:mm" : "hh:mmtt"));
                    }

                    // A null SchDate is turned into the DateTime.MinValue string, which acts as a
                    // "no date" marker.
                    var scheduledDate = dta.GetValue("SchDate", row) != null ? dta.GetValue("SchDate", row).ToString("yyyyMMdd") : DateTime.MinValue.ToString("yyyyMMdd");
                    var scheduledTime = dta.GetValue("SchTime", row);
                    // Only a real date is combined with the time by model.GetDate. For example,
                    // "20240105" with "08:30" gives a single DateTime; the marker passes
                    // DateTime.MinValue straight through.
                    var schedDate = scheduledDate != DateTime.MinValue.ToString("yyyyMMdd") ? model.GetDate(scheduledDate, scheduledTime) : DateTime.MinValue;
                    UpdateDateForModel(schedDate, mor, model, dta);

                    // This warning is shown after every direction change that passes the lock
                    // check.
                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORDirectionChangeNotScheduleMORs"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "perioCbx" && itemEvent.ItemChanged)
            {
                var model = (ScheduleResultModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                if (model.loadReportModel != null)
                {
                    itemEvent.CurrentForm.Freeze(true);
                    // When the input settings fail to load from the form, the bubble flag is set,
                    // and the rebuild below still runs.
                    if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm))
                    {
                        base.SetBubbleEvent(true);
                    }

                    // Resources are loaded from the scheduling results first. GetResourcesFromDb
                    // then adds the resources for the results' DocEntry values and writes the
                    // period start and end back into the load report model's fields. Only after
                    // both steps is the report drawn on the form.
                    model.loadReportModel.LoadResourcesFromSchedulingModel(model.Results.Results);
                    model.loadReportModel.GetResourcesFromDb(model.Results.Results.Select(x => x.DocEntry).ToList(), out model.loadReportModel.startOfPeriodForDbResources, out model.loadReportModel.endOfPeriodForDbResources);
                    model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);
                    itemEvent.CurrentForm.Freeze(false);
                    return;
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Priority" && itemEvent.ItemChanged)
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var model = (ScheduleResultModel)FormDataHolder.GetResource(FormUID, "Model");
                    if (!model.LocksemiQuantity)
                        return;
                    var dta = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var row = ((Grid)itemEvent.CurrentForm.Items.Item("9").Specific).GetDataTableRowIndex(itemEvent.Row);
                    var priority = (string)dta.GetValue("Priority", row);
                    int priorityNumber = -1;
                    // Only a positive integer priority reaches the model. Values such as "0", "-2"
                    // or "abc" are ignored, and the grid keeps what was entered.
                    if (int.TryParse(priority, out priorityNumber) && priorityNumber > 0)
                    {
                        model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                        var mor = model.Results.Results[row];
                        UpdatePriorityForModel(priorityNumber, mor, model, dta);
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Status" && itemEvent.ItemChanged)
            {
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    var dta = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var row = ((Grid)itemEvent.CurrentForm.Items.Item("9").Specific).GetDataTableRowIndex(itemEvent.Row);
                    // A DocEntry above zero marks an order that already exists in the database.
                    // Zero or less marks a new row that has not been saved yet.
                    var docEntry = (int)dta.GetValue("DocEntry", row);
                    var status = (string)dta.GetValue("Status", row);
                    if (docEntry > 0)
                    {
                        // The stored status is read fresh from "@DORBEFEN_OMOR" so that the
                        // transition check uses the saved state, not the edited grid value.
                        string currentMORStatus = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OMOR", "U_Status", "DocEntry", docEntry);
                        if (currentMORStatus == status
                            || (currentMORStatus == "SC" && (status == "NS" || status == "RL" || status == "FI"))
                            || (currentMORStatus == "ST" && (status == "FI" || status == "CL"))
                            || (currentMORStatus == "NS" && (status == "SC" || status == "RL" || status == "FI"))
                            || (currentMORStatus == "RL" && (status == "NS" || status == "SC" || status == "ST" || status == "FI"))
                            || (currentMORStatus == "FI" && (status == "CL" || status == "ST")))
                        {
                            // The lock check comes after the transition check. A permitted change
                            // with the lock off returns without reverting the grid or updating the
                            // model.
                            var model = (ScheduleResultModel)FormDataHolder.GetResource(FormUID, "Model");
                            if (!model.LocksemiQuantity)
                                return;
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                            var mor = model.Results.Results[row];
                            // Each grid code sets the matching ManufacturingOrderStatus on the
                            // result. A code outside these six leaves U_Status unchanged.
                            if (status == "NS")
                                mor.U_Status = ManufacturingOrderStatus.New;
                            if (status == "SC")
                                mor.U_Status = ManufacturingOrderStatus.Scheduled;
                            if (status == "ST")
                                mor.U_Status = ManufacturingOrderStatus.Started;
                            if (status == "RL")
                                mor.U_Status = ManufacturingOrderStatus.Released;
                            if (status == "FI")
                                mor.U_Status = ManufacturingOrderStatus.Finished;
                            if (status == "CL")
                                mor.U_Status = ManufacturingOrderStatus.Closed;
                        }
                        else
                        {
                            // A rejected transition restores the stored database status in the
                            // grid and warns the user, so the model never sees the disallowed
                            // value.
                            dta.SetValue("Status", row, currentMORStatus);
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORStatusChangesNotAllowed"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        }
                    }
                    else
                    {
                        // An unsaved order cannot start as CL, FI or ST. Only the warning is
                        // shown, and the model is not updated.
                        if (status == "CL" || status == "FI" || status == "ST")
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORStatusNewMorsRestriction"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        }
                        else
                        {
                            var model = (ScheduleResultModel)FormDataHolder.GetResource(FormUID, "Model");
                            if (!model.LocksemiQuantity)
                                return;
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                            var mor = model.Results.Results[row];
                            // Only NS, SC and RL are mapped here, because the other codes were
                            // already filtered out above.
                            if (status == "NS")
                                mor.U_Status = ManufacturingOrderStatus.New;
                            if (status == "SC")
                                mor.U_Status = ManufacturingOrderStatus.Scheduled;
                            if (status == "RL")
                                mor.U_Status = ManufacturingOrderStatus.Released;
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
