/*
 * Handles item events for the routing operation relations form, passing the work to a
 * RoutingOperationRelationManager kept per form in FormDataHolder under the key RtgRelManager. A
 * choose-from-list on the OprCode column fills the form's CFL data table with the manager's
 * available operations and opens a multi-select DataSelectorForm in place of the standard list.
 * The chosen rows return through OnDataSelectionAfter, which hands them to the manager and puts
 * the form in update mode. Clicks on the stOCbx check box go through the manager, with two shared
 * fields guarding re-entry and re-checking the box; the Save and cancel buttons also call the
 * manager.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System.Linq;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            // The as cast yields null when no resource is stored under this key for the form or it
            // has another type.
            RoutingOperationRelationManager manager = FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
            return manager;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "OprCode")
            {
                RoutingOperationRelationManager manager = this.GetManager(FormUID);

                DataTable table = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Old rows are cleared first so that row index i follows the order of
                // GetAvailbleOperations, e.g. the third operation lands in row 2.
                table.Rows.Clear();

                int i = 0;
                foreach (IBaseOperationRelation operation in manager.GetAvailbleOperations())
                {
                    table.Rows.Add();
                    table.SetValue("U_OprCode", i, operation.U_OprCode);
                    table.SetValue("U_LineNum", i, operation.U_LineNum);
                    table.SetValue("Seq", i, operation.U_OprSequence);
                    table.SetValue("OprName", i, API.Tools.ItemUtils.Technology.GetOperationName("", operation.U_OprCode));
                    i++;
                }
                // Cancelling the bubble stops the standard choose-from-list, so only the custom
                // selector opens.
                this.SetBubbleEvent(false);
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = table;
                DataSelectorForm.MultipleSelection = true;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                // One flag and one caption per column filled above, in the same order: U_OprCode,
                // U_LineNum, Seq, OprName.
                DataSelectorForm.GridVisibles = new bool[]
                {
                    true,
                     true,
                    true,
                    true
                };
                DataSelectorForm.GridCaptions = new string[]
                {
                     Translation.GetTranslatedMessage("DORBEFEN_OprCode"),
                     "LineNum",
                    Translation.GetTranslatedMessage("DORBEFEN_Sequnce"),
                     Translation.GetTranslatedMessage("DORBEFEN_OPRPName")
                };
                DataSelectorForm.OpenForm("Relations", itemEvent);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            RoutingOperationRelationManager manager = this.GetManager(FormUID);
            // An empty selection leaves both the manager and the form mode as they were.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // While the guard is set, click events on the check box are ignored, so work done here
            // or in OnClickAfter is not handled twice.
            if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                // The box has not toggled yet at this point, so the new state is the inverse of
                // Checked: an unchecked box gives true.
                var newValue = !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;

                // Kept for OnClickAfter, which re-checks the box when this is true.
                startingOperationCheckBoxShouldBeChecked = newValue;

                // If the manager rejects the change, the click is cancelled and the box keeps its
                // state.
                if (!GetManager(FormUID).SetStartingOperation(newValue, itemEvent.CurrentForm))
                    SetBubbleEvent(false);

                else
                {
                    var sources = itemEvent.CurrentForm.DataSources;
                    var items = itemEvent.CurrentForm.Items;
                    // After an accepted change, the OQty user data source is reset to zero.
                    sources.UserDataSources.Item("OQty").ValueEx = "0";
                }
                startingOperationCheckedGuard = false;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
            {
                // The guard is set around the assignment so that neither click handler acts on it.
                startingOperationCheckedGuard = true;
                (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox).Checked = true;
                startingOperationCheckedGuard = false;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "2")//cancel
            {
                // Item 2 is the cancel button, so the manager is told about the cancel after the
                // press.
                GetManager(FormUID).Cancel();
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")//Save
            {
                // When Save returns true, the bubble is cancelled and the standard processing of
                // the button stops; when it returns false, the default handling goes on.
                if (GetManager(FormUID).Save(itemEvent.CurrentForm))
                    SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            var result = itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
            return result;
        }
    }
}
