/*
 * Handles the status-change dialog for a schedule results form. When its Change button is pressed,
 * it fetches three stored values: the parent form's UID and the selected row indices, both kept
 * under the dialog's UID, and the schedule model, kept under the parent's UID. It sets the combo
 * box status on each listed row, reloads the model into the parent form and closes the dialog.
 * HandleEvent limits handling to dialogs of the matching form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using SAPbouiCOM;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Connection;
    using CylaLia.ProcessForce.Tools.Schedule;
    using CylaLia.ProcessForce.API.Enumerators;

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
                // These resources must be stored under the dialog's UID before the button is
                // pressed, or the guard below skips all work.
                string parentFormUID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm");
                ScheduleResultModel model = FormDataHolder.GetResource(parentFormUID, "Model");
                System.Collections.Generic.List<int> rows = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "rows");

                ComboBox statusComboBox = itemEvent.CurrentForm.Items.Item("statusCbx").Specific;
                var status = statusComboBox.Value;

                // If no status is chosen or any lookup came back empty, nothing changes and the
                // dialog stays open.
                if (!string.IsNullOrEmpty(status) && !string.IsNullOrEmpty(parentFormUID) && model != null && rows != null)
                {
                    foreach (var r in rows)
                    {
                        // Each two-letter combo value maps to one ManufacturingOrderStatus, e.g.
                        // "RL" sets Released on every listed row. An unmatched value leaves rows
                        // unchanged but still triggers the reload and close.
                        switch (status)
                        {
                            case "NS":
                                {
                                    model.Results.Results[r].U_Status = ManufacturingOrderStatus.NotScheduled;
                                    break;
                                }
                            case "SC":
                                {
                                    model.Results.Results[r].U_Status = ManufacturingOrderStatus.Scheduled;
                                    break;
                                }
                            case "RL":
                                {
                                    model.Results.Results[r].U_Status = ManufacturingOrderStatus.Released;
                                    break;
                                }
                            case "ST":
                                {
                                    model.Results.Results[r].U_Status = ManufacturingOrderStatus.Started;
                                    break;
                                }
                            case "FI":
                                {
                                    model.Results.Results[r].U_Status = ManufacturingOrderStatus.Finished;
                                    break;
                                }
                            case "CL":
                                {
                                    model.Results.Results[r].U_Status = ManufacturingOrderStatus.Closed;
                                    break;
                                }
                        }
                    }

                    // The parent is reloaded once, after every row is updated, so it shows all new
                    // statuses together.
                    var form = ConnectionHolder.Application.Forms.Item(parentFormUID);
                    if (form != null)
                    {
                        model.LoadToForm(form);
                    }

                    // The dialog closes even when the parent form lookup returned null.
                    itemEvent.CurrentForm.Close();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SchBoaStaCha";
        }
    }
}
