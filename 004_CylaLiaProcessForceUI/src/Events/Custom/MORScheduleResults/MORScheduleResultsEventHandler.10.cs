/*
 * Reacts to combo-box selections on the schedule-results form and routes each change by item and
 * column. For grid "9", a changed Direction, Priority or Status value is tied to its row in the
 * ScheduleResultModel stored for the form under "Model". Direction and Priority refresh that model
 * from the form before calling the update helpers. A Direction change also rebuilds the row's
 * scheduled date and time from the recommended end (backwards) or start (forwards) and warns in
 * the status bar. A change on "perioCbx" rebuilds the load-report grid when the model holds a
 * load-report model.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.Schedule;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each branch requires ItemChanged, so picking the value already shown does nothing, and
        /// the first branch that matches returns.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Direction" && itemEvent.ItemChanged)
            {
                // Unfreezing sits in the finally block, so an exception during the update cannot
                // leave the form frozen.
                itemEvent.CurrentForm.Freeze(true);

                try
                {
                    var model = (ScheduleResultModel)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");

                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // The visible grid row is mapped to its data-table row, and that same index
                    // then selects the entry in model.Results.Results.
                    var selectedRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var newDirection = (string)dt.GetValue("Direction", selectedRow);

                    // The model is synced from the form before the row's entry is read and
                    // changed, so the helpers see the current grid edits.
                    model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);

                    var mor = model.Results.Results[selectedRow];

                    // First update direction
                    UpdateDirectionForModel(newDirection, mor, model, dt);

                    var timeSettings = CylaLia.Core.UI.Tools.DateTimeFormattingSapSettings.InitializeFromUIConnection();

                    // Any direction other than "B" takes the forwards branch.
                    if (newDirection == "B")
                    {
                        // B = Backwards, using End date as ref point

                        // End date
                        var endDateString = (dt.GetValue("RecEnDat", selectedRow) == null) ? ((DateTime)DateTime.MinValue).ToString("yyyyMMdd") : dt.GetValue("RecEnDat", selectedRow).ToString("yyyyMMdd");
                        var endTimeString = dt.GetValue("RecEnTim", selectedRow);

                        var endReference = (endDateString == DateTime.MinValue.ToString("yyyyMMdd")) ? DateTime.MinValue : model.GetDate(endDateString, endTimeString);

                        // The reference is written as the scheduled date and time; the time format
                        // follows the user's clock setting, so 14:30 is stored as "14:30" in
                        // 24-hour mode and "02:30PM" otherwise.
                        dt.SetValue("SchDate", selectedRow, endReference.ToString("yyyyMMdd"));
                        dt.SetValue("SchTime", selectedRow, endReference.ToString(timeSettings.h24 ? "HH:mm" : "hh:mmtt"));

                        // The scheduled values are read back and parsed again, so the model gets
                        // the minute-precision time the grid now holds, not the one first parsed.
                        endDateString = (dt.GetValue("SchDate", selectedRow) == null) ? ((DateTime)DateTime.MinValue).ToString("yyyyMMdd") : dt.GetValue("SchDate", selectedRow).ToString("yyyyMMdd");
                        endTimeString = dt.GetValue("SchTime", selectedRow);

                        endReference = (endDateString == DateTime.MinValue.ToString("yyyyMMdd")) ? DateTime.MinValue : model.GetDate(endDateString, endTimeString);

                        // The shared date update runs before the end-date update, for both the
                        // data table and the model entry.
                        UpdateDateForModel(endReference, mor, model, dt);
                        UpdateRecommendationEndDateForModel(endReference, mor, model, dt);
                    }
                    else
                    {
                        // F = Forwards, using Start date as ref point

                        // Start date
                        var startDateString = (dt.GetValue("RecStDat", selectedRow) == null) ? ((DateTime)DateTime.MinValue).ToString("yyyyMMdd") : dt.GetValue("RecStDat", selectedRow).ToString("yyyyMMdd");
                        var startTimeString = dt.GetValue("RecStTim", selectedRow);
                        var startReference = (startDateString == DateTime.MinValue.ToString("yyyyMMdd")) ? DateTime.MinValue : model.GetDate(startDateString, startTimeString);

                        // Same write as the backwards branch, using the recommended start as
                        // reference.
                        dt.SetValue("SchDate", selectedRow, startReference.ToString("yyyyMMdd"));
                        dt.SetValue("SchTime", selectedRow, startReference.ToString(timeSettings.h24 ? "HH:mm" : "hh:mmtt"));

                        startDateString = (dt.GetValue("SchDate", selectedRow) == null) ? ((DateTime)DateTime.MinValue).ToString("yyyyMMdd") : dt.GetValue("SchDate", selectedRow).ToString("yyyyMMdd");
                        startTimeString = dt.GetValue("SchTime", selectedRow);
                        startReference = (startDateString == DateTime.MinValue.ToString("yyyyMMdd")) ? DateTime.MinValue : model.GetDate(startDateString, startTimeString);

                        // The shared date update runs before the start-date update, matching the
                        // backwards branch order.
                        UpdateDateForModel(startReference, mor, model, dt);
                        UpdateRecommendationStartDateForModel(startReference, mor, model, dt);
                    }

                    // The warning appears after either direction once both updates have run.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORDirectionChangeNotScheduleMORs"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

                return;
            }
            if (itemEvent.ItemUID == "perioCbx" && itemEvent.ItemChanged)
            {
                var model = (ScheduleResultModel)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");

                // Without a load-report model there is nothing to rebuild, so the handler returns
                // before freezing the form.
                if (model.loadReportModel == null)
                    return;

                itemEvent.CurrentForm.Freeze(true);
                // If the period settings on the form cannot be loaded, the grid is cleared, the
                // event still bubbles and the form is unfrozen before leaving.
                if (!model.loadReportModel.inputSettings.LoadFromForm(itemEvent.CurrentForm))
                {
                    model.loadReportModel.ClearGrid(itemEvent.CurrentForm);
                    SetBubbleEvent(true);
                    itemEvent.CurrentForm.Freeze(false);
                    return;
                }

                // Resources come first from the scheduling results, then from the database for the
                // same DocEntry values, with the database period bounds written to the load-report
                // model's fields before the grid is filled.
                model.loadReportModel.LoadResourcesFromSchedulingModel(model.Results.Results);

                model.loadReportModel.GetResourcesFromDb(model.Results.Results.Select(x => x.DocEntry).ToList(),
                                                   out model.loadReportModel.startOfPeriodForDbResources,
                                                   out model.loadReportModel.endOfPeriodForDbResources);

                model.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);

                itemEvent.CurrentForm.Freeze(false);
                return;
            }

            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Priority" && itemEvent.ItemChanged)
            {
                itemEvent.CurrentForm.Freeze(true);

                try
                {
                    var model = (ScheduleResultModel)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");

                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var selectedRow = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);

                    var newPriority = (string)dt.GetValue("Priority", selectedRow);
                    // A priority that is not an integer, or is zero or negative, changes nothing
                    // in the model and keeps the typed value in the grid.
                    int converted = -1;
                    if (int.TryParse(newPriority, out converted))
                    {
                        // was a number
                        if (converted > 0)
                        {
                            model.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);

                            var mor = model.Results.Results[selectedRow];

                            UpdatePriorityForModel(converted, mor, model, dt);
                        }
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
                return;
            }

            if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "Status" && itemEvent.ItemChanged)
            {
                // Status changes go to UpdateStatus, with no freezing or model refresh in this
                // method.
                UpdateStatus(FormUID, itemEvent);
            }
        }
    }
}
