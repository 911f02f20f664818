/*
 * Drives a details popup that edits one text value belonging to a field on another form. A
 * choose-from-list appends the chosen texts to the popup's edit field. Pressing item "1" writes
 * the popup's "RemUDS" user data source back to the origin that FormDataHolder recorded for this
 * popup instance, then closes the popup. Item "2" closes it without writing anything back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Details
{
    /// <summary>
    /// Handles the details popup, whose form UIDs start with "DORBEFEN_Details"; each instance carries
    /// its origin in FormDataHolder.
    /// </summary>
    [EnableEvent("DORBEFEN_Details")]
    internal class DetailsEventHandler : ApplicationItemEvent
    {
        public DetailsEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return true;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.UniqueID.StartsWith("DORBEFEN_Details"))
            {
                // Item "5" is the popup's text field, which receives the chosen values.
                Item chosenField = itemEvent.CurrentForm.Items.Item("5");
                EditText remEditField = chosenField.Specific;
                // Each selected row's "Text" value is appended to the field's current value with
                // no separator. For example, choosing "A" and then "B" on a field that holds "X"
                // gives "XAB".
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    var numberOfRows = itemEvent.CFL_Event.SelectedObjects.Rows.Count;
                    for (var i = 0; i < numberOfRows; i++)
                    {
                        remEditField.Value += itemEvent.CFL_Event.SelectedObjects.GetValue("Text", i);
                    }
                    return;
                }
                // When nothing was selected, the field is clicked so that it has focus again.
                chosenField.Click();
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.UniqueID.StartsWith("DORBEFEN_Details") && itemEvent.ItemUID == "1")
            {
                // These four keys must already be stored in FormDataHolder under this popup's UID.
                // They name the parent form, the target item and, for matrices and grids, the row
                // and column to write.
                string parentFormUID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm");
                string itemUID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "itemUID");
                int row = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "row");
                string columnUID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "columnUID");
                var parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                var parentItem = parentForm.Items.Item(itemUID);
                // The write-back depends on the type of the parent item. A matrix cell is set
                // without triggering validation, a grid value goes into the grid's DataTable, and
                // an extended edit field gets the value directly. Items of any other type receive
                // nothing.
                if (parentItem.Type == BoFormItemTypes.it_MATRIX)
                {
                    Matrix parentMatrix = parentItem.Specific;
                    parentMatrix.SetCellWithoutValidation(row, columnUID, itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value);
                }
                else if (parentItem.Type == BoFormItemTypes.it_GRID)
                {
                    Grid parentGrid = parentItem.Specific;
                    parentGrid.DataTable.SetValue(columnUID, row, itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value);
                }
                else if (parentItem.Type == BoFormItemTypes.it_EXTEDIT)
                {
                    // On the manufacturing-order form, writing "remBox" is followed by reapplying
                    // the status-based layout when combo "9" holds "FI" (Finished) or "CL"
                    // (Closed). The parent form stays frozen during this update, and any other
                    // status value leaves the layout unchanged.
                    if (parentForm.TypeEx == "DORBEFEN_ManufacOrd" && itemUID == "remBox")
                    {
                        try
                        {
                            parentForm.Freeze(true);
                            EditText remBox = parentItem.Specific;
                            remBox.Value = itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value;
                            var statusCombo = parentForm.Items.Item("9").Specific as ComboBox;
                            if (!string.IsNullOrEmpty(statusCombo.Value))
                            {
                                switch (statusCombo.Value)
                                {
                                    case "FI":
                                        API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(parentForm, ManufacturingOrderStatus.Finished, true);
                                        break;

                                    case "CL":
                                        API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(parentForm, ManufacturingOrderStatus.Closed, true);
                                        break;
                                }
                            }
                        }
                        finally
                        {
                            parentForm.Freeze(false);
                        }
                    }
                    else
                    {
                        EditText editTestField = parentItem.Specific;
                        editTestField.Value = itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value;
                    }
                }

                // A parent form in OK mode is switched to update mode so that the written value
                // counts as an unsaved change.
                if (ConnectionHolder.Application.Forms.Item(parentFormUID).Mode == BoFormMode.fm_OK_MODE)
                    ConnectionHolder.Application.Forms.Item(parentFormUID).Mode = BoFormMode.fm_UPDATE_MODE;
                itemEvent.CurrentForm.Close();
            }
            else if (itemEvent.ItemUID == "2")
            {
                // Item "2" closes the current form without writing anything back to the parent.
                itemEvent.CurrentForm.Close();
            }
        }
    }
}
