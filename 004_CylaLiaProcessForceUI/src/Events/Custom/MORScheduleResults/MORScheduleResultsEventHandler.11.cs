/*
 * Handles item events for forms of type DORBEFEN_MORSEMRESH. Before each click it clears the row
 * highlights in grid "9". After a click, the "EnableFilt" button toggles its caption and starts
 * filtering on a background task, and "AddRows" opens the add-rows form and records this form as
 * its parent. UpdateStatus maps the clicked grid row to a "Data" table row, reloads the form's
 * stored model without refreshing data, and applies that row's status to the matching order. The
 * highLightedRows and selectAll fields are shared with the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent(@"DORBEFEN_MORSEMRESH")]
    partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        private void UpdateStatus(string FormUID, PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.Freeze(true);
                // Freeze is paired with the unfreeze in finally, so an exception here still leaves
                // the form repainting.
                DataTable detailsTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                // The grid's visible row can differ from the data table row once the grid is
                // sorted or grouped, so it is converted before any lookup.
                var row = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                int docEntry = detailsTable.GetValue("DocEntry", row);
                string status = detailsTable.GetValue("Status", row);
                var mainModel = (ScheduleResultModel)FormDataHolder.GetResource(FormUID, "Model");
                mainModel.LoadFromFormWithoutRefreshingData(itemEvent.CurrentForm);
                // Indexes the model's results with the data table row, so this relies on the
                // results list being kept in the same order as the "Data" table.
                var order = mainModel.Results.Results[row];
                mainModel.UpdateManufacturingOrderStatus(order, status, detailsTable, row);
            }
            finally { itemEvent.CurrentForm.Freeze(false); }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (highLightedRows.Count > 0)
            {
                var sourceGrid = itemEvent.CurrentForm.Items.Item("9").Specific as Grid;
                foreach (int row in highLightedRows)
                {
                    // Passing -1 drops the custom color and returns the row to its default look.
                    sourceGrid.CommonSetting.SetRowBackColor(row, -1);
                }
                // Replacing the list means later clicks do not recolor rows that were already
                // cleared.
                highLightedRows = new List<int>();
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("EnableFilt"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var editL = itemEvent.CurrentForm.Items.Item("EnableFilt");
                    var btnL = (SAPbouiCOM.Button)editL.Specific;
                    // The caption doubles as the filter state: "Filtering" means off and is
                    // switched to "Disable filter".
                    if (btnL.Caption == "Filtering")
                    {
                        btnL.Caption = "Disable filter";
                    }
                    else
                    {
                        btnL.Caption = "Filtering";
                    }
                    var cfl = itemEvent.CurrentForm;
                    // Focus is moved to another item before grid "9" is disabled below.
                    cfl.Items.Item("emptyCfl").Click();
                    cfl.Items.Item("9").Enabled = false;
                    // OpenFiltering runs on a separate task so this click handler can return
                    // without waiting for it.
                    new Task(OpenFiltering).Start();
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            if (itemEvent.ItemUID.Equals("AddRows"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {

                    var parent = itemEvent.CurrentForm.UniqueID;
                    FormDispatcher.Dispatch("DORBEFEN_ADDMORROWS").LoadForm();
                    // Reads the active form right after LoadForm, taking it to be the newly opened
                    // add-rows form, so its UID keys the "parentForm" resource.
                    FormDataHolder.SetResource(ConnectionHolder.Application.Forms.ActiveForm.UniqueID, "parentForm", parent);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of this type reach the overrides above.
            return (itemEvent.FormTypeEx == "DORBEFEN_MORSEMRESH");
        }
        public MORScheduleResultsEventHandler()
        {
            // A new handler starts with selectAll set and an empty highlight list, so the first
            // OnClickBefore has nothing to clear.
            selectAll = true;
            highLightedRows = new List<int>();
        }
    }
}
