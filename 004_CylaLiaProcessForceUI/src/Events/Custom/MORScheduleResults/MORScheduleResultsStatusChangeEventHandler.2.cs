/*
 * Applies a status chosen on form "DORBEFEN_SchBoaStaCha" to selected schedule result rows.
 * Pressing "Change" reads this form's "parentForm" id and "rows" list from FormDataHolder, along
 * with the parent's "Model". It maps the combo box code to a ManufacturingOrderStatus for each
 * listed row, reloads the model into the parent form and closes this dialog.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Themes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Controls.UITables;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.API.StockTransfer;
    using CylaLia.ProcessForce.Tools.Schedule;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using ComboBox = SAPbouiCOM.ComboBox;
    
    [EnableEvent("DORBEFEN_SchBoaStaCha")]
    internal class MORScheduleResultsStatusChangeEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("Change"))
            {
                // Both the parent id and the row list live on this dialog's own UniqueID, while
                // the model is stored under the parent's id.
                string uniqueID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm");
                ScheduleResultModel model = FormDataHolder.GetResource(uniqueID, "Model") as ScheduleResultModel;
                List<int> rows = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "rows") as List<int>;
                
                var comboBox = itemEvent.CurrentForm.Items.Item("statusCbx");
                var stringValue = (comboBox.Specific as ComboBox).Value;

                // If any of the four inputs is missing, nothing changes and the dialog stays open.
                // An empty rows list still reloads the parent and closes the dialog.
                if (!string.IsNullOrEmpty(stringValue) && !string.IsNullOrEmpty(uniqueID) && model != null && rows != null)
                {
                    // Each value in rows is used directly as an index into model.Results.Results.
                    // For example, rows {0, 3} with code "RL" mark results 0 and 3 as Released.
                    foreach (int row in rows)
                    {
                        // A code outside these six leaves the row's status unchanged, but the
                        // reload and close below still run.
                        switch (stringValue)
                        {
                            case "NS":
                                {
                                    model.Results.Results[row].U_Status = ManufacturingOrderStatus.NotScheduled;
                                };break;
                            case "SC":
                                {
                                    model.Results.Results[row].U_Status = ManufacturingOrderStatus.Scheduled;
                                };break;
                            case "RL":
                                {
                                    model.Results.Results[row].U_Status = ManufacturingOrderStatus.Released;
                                };break;
                            case "ST":
                                {
                                    model.Results.Results[row].U_Status = ManufacturingOrderStatus.Started;
                                };break;
                            case "FI":
                                {
                                    model.Results.Results[row].U_Status = ManufacturingOrderStatus.Finished;
                                };break;
                            case "CL":
                                {
                                    model.Results.Results[row].U_Status = ManufacturingOrderStatus.Closed;
                                };break;
                        }
                        
                    }
                    var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(uniqueID);
                    if(form != null)
                    {
                        // LoadToForm pushes the changed statuses back into the parent form, so the
                        // edits become visible only after this call.
                        model.LoadToForm(form);
                    }
                    itemEvent.CurrentForm.Close();
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "DORBEFEN_SchBoaStaCha")
            {
                return true;
            }

            return false;
        }
    }
}
