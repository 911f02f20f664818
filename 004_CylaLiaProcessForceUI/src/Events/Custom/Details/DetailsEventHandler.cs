/*
 * Drives a details popup whose form ID starts with "DORBEFEN_Details". A choose-from-list on the
 * popup adds the chosen values to edit text "5". Button "1" copies the popup's "RemUDS" user data
 * source back to its source on the parent form, then closes the popup. That source is a matrix
 * cell, a grid cell or an extended edit text, found through the "parentForm", "itemUID", "row" and
 * "columnUID" resources stored in FormDataHolder under the popup's unique ID.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.Details
{
    [EnableEvent("DORBEFEN_Details")]
    class DetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true for every item event. The handling itself is done in the After overrides
        /// below.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return true;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.UniqueID.StartsWith("DORBEFEN_Details"))
            {
                Item item = itemEvent.CurrentForm.Items.Item("5");
                EditText editText = item.Specific;
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    int count = itemEvent.CFL_Event.SelectedObjects.Rows.Count;
                    for (int index = 0; index < count; index++)
                    {
                        // Each selected row's "Text" value is added to the current text with no
                        // separator, so "ab" followed by selections "x" and "y" gives "abxy".
                        editText.Value = editText.Value + itemEvent.CFL_Event.SelectedObjects.GetValue("Text", index);
                    }
                }
                else
                {
                    // When nothing was chosen, the edit text is clicked again instead.
                    item.Click();
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.UniqueID.StartsWith("DORBEFEN_Details") && itemEvent.ItemUID == "1")
            {
                // update the cell
                string parentForm = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm");
                // All four resources must have been stored under this popup's unique ID before it
                // opened, or the lookups below have nothing to locate the target.
                string itemUID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "itemUID");
                int row = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "row");
                string columnUID = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "columnUID");
                var data = ConnectionHolder.Application.Forms.Item(parentForm);
                var it = data.Items.Item(itemUID);
                // The write call depends on the item type: a matrix takes (row, column), while a
                // grid's DataTable takes (column, row).
                if (it.Type == BoFormItemTypes.it_MATRIX)
                {
                    ((Matrix)it.Specific).SetCellWithoutValidation(row, columnUID,
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value);
                }
                else if (it.Type == BoFormItemTypes.it_GRID)
                {
                    ((Grid)it.Specific).DataTable.SetValue(columnUID, row,
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value);
                }
                else if (it.Type == BoFormItemTypes.it_EXTEDIT)
                { 
                    // The manufacturing order's "remBox" also reapplies the status-dependent form
                    // state after its text changes.
                    if (data.TypeEx == "DORBEFEN_ManufacOrd" && itemUID == "remBox")
                    {
                        try
                        {
                            // The parent form is frozen while the value and form state change, and
                            // the finally block unfreezes it even if a step throws.
                            data.Freeze(true);
                            ((EditText)it.Specific).Value =
                                itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value;
                            var statusItem = data.Items.Item("9").Specific as SAPbouiCOM.ComboBox;
                            if (!string.IsNullOrEmpty(statusItem.Value))
                            {
                                // Only status codes "FI" and "CL" reapply a state, as Finished and
                                // Closed. Any other value, or an empty one, leaves the form as it
                                // is.
                                if (statusItem.Value == "FI")
                                    API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(data,ManufacturingOrderStatus.Finished, true);
                                else if (statusItem.Value == "CL")
                                    API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(data,ManufacturingOrderStatus.Closed, true);
                            }
                        }
                        finally
                        {
                            data.Freeze(false);
                        }
                    }
                    else
                    {
                        ((EditText)it.Specific).Value =
                            itemEvent.CurrentForm.DataSources.UserDataSources.Item("RemUDS").Value;
                    }
                }
                // A parent in OK mode is switched to update mode so the new value can be saved.
                // Parents in any other mode keep their mode.
                if (ConnectionHolder.Application.Forms.Item(parentForm).Mode == BoFormMode.fm_OK_MODE)
                    ConnectionHolder.Application.Forms.Item(parentForm).Mode = BoFormMode.fm_UPDATE_MODE;
                itemEvent.CurrentForm.Close();
            }
            // Item "2" closes whichever form raised the event, without the form-ID check used
            // above.
            if(itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }
    }
}
