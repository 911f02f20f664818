/*
 * Handles combo-box changes on a schedule results form by branching on the item and column that
 * changed: the Direction, Priority and Status columns of grid "9", and the "perioCbx" combo. The
 * grid branches share one ScheduleResultModel, kept per form under the key "Model". Each maps the
 * clicked grid row to a data-table row and changes the order at that same index in
 * model.Results.Results. Most paths first reload the model from the form without refreshing data.
 * The period combo reloads the load report model's settings and resources and writes them back to
 * the form. Status edits are checked against the status stored in the database, and rejected edits
 * revert the cell and show a warning.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using Core.Connection;
    using Core.Translations;
    using Core.UI.Attributes;
    using CylaLia.ProcessForce.Tools.Schedule;

    using SAPbouiCOM;

    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each branch requires ItemChanged, so picking the value the cell already holds does
        /// nothing.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Direction" && itemEvent.ItemChanged)
            {
                // The form stays frozen while several cells and the model are updated, and the
                // finally block always unfreezes it, even if a step throws.
                itemEvent.CurrentForm.Freeze(true);

                try
                {
                    ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                    DataTable data = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var matrix = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid);
                    // The grid row can differ from the data-table row, so it is mapped first. The
                    // same index is then used to look up model.Results.Results, which relies on
                    // that list being in data-table row order.
                    int dataTableIndex = matrix.GetDataTableRowIndex(itemEvent.Row);
                    string direction = data.GetValue("Direction", dataTableIndex);
                    model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm); //this is required as the set value on data table is fired on first sel
                    var mo = model.Results.Results[dataTableIndex];
                    UpdateDirectionForModel(direction, mo, model, data);
                    DateTimeFormattingSapSettings dateTimeFormatInfo = DateTimeFormattingSapSettings.InitializeFromUIConnection();
                    // Direction "B" takes the recommended end date and time (RecEnDat/RecEnTim).
                    // Any other value takes the recommended start date and time
                    // (RecStDat/RecStTim).
                    if (direction == "B")
                    {
                        // A null date becomes default(DateTime) formatted as "00010101". The next
                        // step compares against that same string and uses new DateTime() instead
                        // of calling GetDate. For example, an empty RecEnDat leads to SchDate
                        // being written as "00010101".
                        dynamic startDate = data.GetValue("RecEnDat", dataTableIndex) == null
                            ? new DateTime().ToString("yyyyMMdd")
                            : data.GetValue("RecEnDat", dataTableIndex).ToString("yyyyMMdd");
                        dynamic startTime = data.GetValue("RecEnTim", dataTableIndex);

                        dynamic recDate = startDate == new DateTime().ToString("yyyyMMdd") ? new DateTime() : model.GetDate(startDate, startTime);

                        data.SetValue("SchDate", dataTableIndex, recDate.ToString("yyyyMMdd"));
                        // The time format follows the SAP setting: 14:30 is written as "14:30"
                        // when h24 is set, otherwise as "02:30PM".
                        data.SetValue("SchTime", dataTableIndex, recDate.ToString(dateTimeFormatInfo.h24 ? "HH:mm" : "hh:mmtt"));


                        // Reads back the SchDate and SchTime just written, so endDate is built
                        // from the values the data table actually holds, with the same null and
                        // default-date handling as above.
                        dynamic scheduledDate = data.GetValue("SchDate", dataTableIndex) == null
                            ? new DateTime().ToString("yyyyMMdd")
                            : data.GetValue("SchDate", dataTableIndex).ToString("yyyyMMdd");
                        dynamic endTime = data.GetValue("SchTime", dataTableIndex);

                        dynamic endDate = scheduledDate == new DateTime().ToString("yyyyMMdd") ? new DateTime() : model.GetDate(scheduledDate, endTime);
                        // The date is pushed first, then the recommended end date. The other
                        // branch makes the same date call but follows it with the recommended
                        // start date.
                        UpdateDateForModel(endDate, mo, model, data);
                        UpdateRecommendationEndDateForModel(endDate, mo, model, data);
                    }
                    else
                    {
                        dynamic startDate = data.GetValue("RecStDat", dataTableIndex) == null
                            ? new DateTime().ToString("yyyyMMdd")
                            : data.GetValue("RecStDat", dataTableIndex).ToString("yyyyMMdd");
                        dynamic startTime = data.GetValue("RecStTim", dataTableIndex);

                        dynamic recDate = startDate == new DateTime().ToString("yyyyMMdd") ? new DateTime() : model.GetDate(startDate, startTime);

                        data.SetValue("SchDate", dataTableIndex, recDate.ToString("yyyyMMdd"));
                        data.SetValue("SchTime", dataTableIndex, recDate.ToString(dateTimeFormatInfo.h24 ? "HH:mm" : "hh:mmtt"));

                        dynamic scheduledDate = data.GetValue("SchDate", dataTableIndex) == null
                            ? new DateTime().ToString("yyyyMMdd")
                            : data.GetValue("SchDate", dataTableIndex).ToString("yyyyMMdd");
                        dynamic endTime = data.GetValue("SchTime", dataTableIndex);

                        dynamic endDate = scheduledDate == new DateTime().ToString("yyyyMMdd") ? new DateTime() : model.GetDate(scheduledDate, endTime);
                        UpdateDateForModel(endDate, mo, model, data);
                        UpdateRecommendationStartDateForModel(endDate, mo, model, data);
                    }
                    // This warning is shown after every direction change, whichever branch ran.
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORDirectionChangeNotScheduleMORs"),
                        SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "perioCbx" && itemEvent.ItemChanged)
            {
                // Looks up the model by the form's UniqueID rather than the FormUID argument.
                ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                // Without a load report model, a period change does nothing.
                if (model.loadReportModel != null)
                {
                    // As in the other branches, the finally block unfreezes the form even if the
                    // reload throws.
                    itemEvent.CurrentForm.Freeze(true);
                    try
                    {
                        // A false return only sets BubbleEvent to true. The reload below runs in
                        // either case.
                        if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm))
                        {
                            this.SetBubbleEvent(true);
                        }
                        // Resources come from the scheduling results first, then from the database
                        // for the result DocEntries. The out arguments store the period bounds in
                        // the load report model's own fields.
                        model.loadReportModel.LoadResourcesFromSchedulingModel(model.Results.Results);
                        model.loadReportModel.GetResourcesFromDb(model.Results.Results.Select(x => x.DocEntry).ToList(), out model.loadReportModel.startOfPeriodForDbResources, out model.loadReportModel.endOfPeriodForDbResources);

                        // Writes the reloaded load report data back to the form while it is still
                        // frozen.
                        model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Priority" && itemEvent.ItemChanged)
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                    DataTable data = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var matrix = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid);
                    int dataTableIndex = matrix.GetDataTableRowIndex(itemEvent.Row);
                    string priority = data.GetValue("Priority", dataTableIndex);
                    int selectedPriority = -1;
                    // Only a value that parses as an integer above zero changes the model. For
                    // example, "0", "-2" or "abc" leave the model untouched while the cell keeps
                    // the typed value.
                    if (int.TryParse(priority, out selectedPriority) && selectedPriority > 0)
                    {
                        model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                        var mo = model.Results.Results[dataTableIndex];
                        UpdatePriorityForModel(selectedPriority, mo, model, data);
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
                    // Unlike the other grid branches, the freeze happens inside the try block.
                    itemEvent.CurrentForm.Freeze(true);
                    DataTable data = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var matrix = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid);
                    int dataTableIndex = matrix.GetDataTableRowIndex(itemEvent.Row);

                    int DocEntry = data.GetValue("DocEntry", dataTableIndex);
                    string Status = data.GetValue("Status", dataTableIndex);
                    // A DocEntry above zero means the order already exists in the database.
                    // Otherwise it is handled as a new, unsaved order.
                    if (DocEntry > 0)
                    {
                        // Reads the stored U_Status from @DORBEFEN_OMOR for this DocEntry to use
                        // as the starting point of the transition check.
                        var dbStatus = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OMOR", "U_Status", "DocEntry", DocEntry);
                        // Allowed moves: keeping the same status; SC to NS, RL or FI; ST to FI or
                        // CL; NS to SC, RL or FI; RL to NS, SC, ST or FI; FI to CL or ST. Because
                        // && binds tighter than ||, each source status pairs only with its own
                        // list. For example, a stored "ST" changed to "NS" fails and is reverted.
                        if (dbStatus == Status || (dbStatus == "SC" && (Status == "NS" || Status == "RL" || Status == "FI") || dbStatus == "ST" && (Status == "FI" || Status == "CL") || dbStatus == "NS" && (Status == "SC" || Status == "RL" || Status == "FI") || dbStatus == "RL" && (Status == "NS" || Status == "SC" || Status == "ST" || Status == "FI")
                            || dbStatus == "FI" && (Status == "CL" || Status == "ST")))
                        {
                            ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                            var mo = model.Results.Results[dataTableIndex];

                            // The code is mapped with separate ifs, so a code not listed here
                            // leaves the model's status as it was.
                            if (Status == "NS")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.NotScheduled;
                            if (Status == "SC")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.Scheduled;
                            if (Status == "ST")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.Started;
                            if (Status == "RL")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.Released;
                            if (Status == "FI")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.Finished;
                            if (Status == "CL")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.Closed;


                        }
                        else
                        {
                            // A rejected change puts the database status back into the cell, and
                            // the model is not reloaded or changed.
                            data.SetValue("Status", dataTableIndex, dbStatus);
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORStatusChangesNotAllowed"),
                            SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        }
                    }
                    else
                    {
                        // An order that is not yet saved may only be NS, SC or RL. CL, FI and ST
                        // show a warning. The cell goes back to the status held in the model, and
                        // the model is left as it was.
                        if (Status == "CL" || Status == "FI" || Status == "ST")
                        {
                            ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                            var mo = model.Results.Results[dataTableIndex];
                            // Scheduled maps back to "SC", Released to "RL", and any other model
                            // status to "NS". The model is not reloaded from the form first, so
                            // this reads the status it already held.
                            string previousStatus = mo.U_Status == API.Enumerators.ManufacturingOrderStatus.Scheduled ? "SC"
                                : mo.U_Status == API.Enumerators.ManufacturingOrderStatus.Released ? "RL" : "NS";
                            data.SetValue("Status", dataTableIndex, previousStatus);
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORStatusNewMorsRestriction")
                                    , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);

                        }
                        else
                        {
                            // Every status other than CL, FI and ST reaches this path. Only NS, SC
                            // and RL change the model.
                            ScheduleResultModel model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                            var mo = model.Results.Results[dataTableIndex];

                            if (Status == "NS")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.NotScheduled;
                            if (Status == "SC")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.Scheduled;
                            if (Status == "RL")
                                mo.U_Status = API.Enumerators.ManufacturingOrderStatus.Released;
                        }
                    }



                }
                finally
                {
                    // Always unfreezes the form, whether the status was accepted, reverted or an
                    // exception was thrown.
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }
    }
}
