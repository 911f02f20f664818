/*
 * Handles item events for forms of type DORBEFEN_RtgOprRel and passes the work to a per-form
 * RoutingOperationRelationManager, which it fetches from FormDataHolder under the key
 * "RtgRelManager". A choose-from-list on the OprCode column is replaced by a multi-select data
 * selector filled with the manager's available operations, and the user's picks come back through
 * OnDataSelectionAfter. Clicks on the starting-operation checkbox are checked against the manager,
 * with the Before and After handlers sharing two guard fields. The Cancel and Save buttons call
 * the manager.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Tools.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Returns null when no manager is stored for this form or the stored object is not a
        /// RoutingOperationRelationManager.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            var result = FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
            return result;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "OprCode")
                {
                    var manager = GetManager(FormUID);
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                    dataTable.Rows.Clear();
                    // Tracks the index of the row just added, which is valid because the table was
                    // cleared first; the third operation is written to row 2.
                    var count = 0;
                    foreach (var item in manager.GetAvailbleOperations())
                    {
                        // Casting through object defers the conversion check to run time, so an
                        // item that does not implement IBaseOperationRelation throws here.
                        var operation = (IBaseOperationRelation)(object)item;
                        dataTable.Rows.Add();
                        dataTable.SetValue("U_OprCode", count, operation.U_OprCode);
                        dataTable.SetValue("U_LineNum", count, operation.U_LineNum);
                        dataTable.SetValue("Seq", count, operation.U_OprSequence);
                        dataTable.SetValue("OprName", count, ItemUtils.Technology.GetOperationName("", operation.U_OprCode));
                        count++;
                    }
                    // Stops the default choose-from-list so that the data selector opened below is
                    // shown instead.
                    SetBubbleEvent(false);
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = dataTable;
                    DataSelectorForm.MultipleSelection = true;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                    // Four visible flags match the four captions and the four columns filled
                    // above, in the same order: code, line number, sequence, name.
                    DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum", Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), Translation.GetTranslatedMessage("DORBEFEN_OPRPName") };
                    DataSelectorForm.OpenForm("Relations", itemEvent, true);
                }
            }
            catch (Exception ex)
            {
                // Rethrows the original exception unchanged, keeping its stack trace.
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                var manager = GetManager(FormUID);

                // An empty selection leaves the form mode unchanged; only a non-empty one is
                // applied and puts the form in update mode.
                if (evargs.Values.Any())
                {
                    manager.ChoseFromListAfter(FormUID, evargs);
                    ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The guard stops this handler from acting again while the checkbox state is being
            // handled.
            if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                var checkboxControl = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox);
                // The intended state is the opposite of the current one, because the click has not
                // toggled the box yet. OnClickAfter reads this value.
                startingOperationCheckBoxShouldBeChecked = !checkboxControl.Checked;
                // If the manager refuses the change, the click is cancelled. Otherwise the OQty
                // user data source is reset to 0.
                if (!GetManager(FormUID).SetStartingOperation(startingOperationCheckBoxShouldBeChecked, itemEvent.CurrentForm))
                    SetBubbleEvent(false);
                else
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("OQty").ValueEx = 0.ToString();
                }
                startingOperationCheckedGuard = false;
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the box should end up checked, it is set explicitly. The guard is raised during
            // the assignment so the click handlers do not act on it.
            if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox).Checked = true;
                startingOperationCheckedGuard = false;
            }

        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "2")
            {
                var manager = GetManager(FormUID);
                // Lets the manager discard its state after item "2" is pressed.
                manager.Cancel();
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // A true result from Save stops item "1" from continuing its default handling.
                if (GetManager(FormUID).Save(itemEvent.CurrentForm))
                    SetBubbleEvent(false);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_RtgOprRel are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
        }
    }
}
