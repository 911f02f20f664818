/*
 * Handles item events for forms of type "DORBEFEN_RtgOprRel" and passes most of the work to a
 * RoutingOperationRelationManager stored per form under "RtgRelManager". A choose-from-list on the
 * OprCode column fills the form's "CFL" table with the manager's available operations and opens a
 * multi-select data selector. The rows the user picks come back through OnDataSelectionAfter.
 * Clicks on the "stOCbx" check box go through the manager's SetStartingOperation. Two shared flags
 * remember the intended checked state and block re-entry while the code sets the box itself.
 * Pressing item "2" cancels through the manager, and pressing item "1" saves through it.
 */
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Yields null when nothing of this type is stored for the form, because `as` returns null
        /// on a mismatch. Callers use the result without checking.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            return CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "OprCode")
            {
                var mgr = GetManager(FormUID);
                DataTable data = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Clears old rows so that opening the selector again does not stack earlier
                // results.
                data.Rows.Clear();
                // Rows.Add(1) appends one row, so i is the index of that new row; three tasks fill
                // rows 0, 1 and 2.
                int i = 0;
                foreach (Scheduling.Task.IOperationTask task in mgr.GetAvailbleOperations())
                {

                    // The cast throws if an available task does not implement
                    // IBaseOperationRelation.
                    CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation operationRelation = (CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation)task;

                    data.Rows.Add(1);
                    data.SetValue("U_OprCode", i, operationRelation.U_OprCode);
                    data.SetValue("U_LineNum", i, operationRelation.U_LineNum);
                    data.SetValue("Seq", i, operationRelation.U_OprSequence);
                    data.SetValue("OprName", i, ItemUtils.Technology.GetOperationName("", operationRelation.U_OprCode));
                    i++;
                }

                // Stopping the bubble keeps the standard choose-from-list from running; the custom
                // selector replaces it.
                SetBubbleEvent(false);

                // These static settings must be in place before OpenForm reads them.
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = itemEvent.FormUID;
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = data;

                DataSelectorForm.MultipleSelection = true;
                DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                // Four flags and four captions line up with the four columns filled above, in the
                // same order.
                DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
                DataSelectorForm.GridCaptions = new string[]
                {
                  CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OprCode"),
                  "LineNum",
                  CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Sequnce"),
                  CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPRPName")
                };
                CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm("Relations", itemEvent, true);


            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            var manager = GetManager(FormUID);
            // An empty selection leaves the form and its mode unchanged.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                // Update mode marks the form as changed so its save path applies to the new
                // relations.
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx" &&
                !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                // A before-click still sees the old state, so the negation is the state the click
                // would produce.
                bool check =
                    !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;
                startingOperationCheckBoxShouldBeChecked = check;

                var manager = GetManager(FormUID);

                // A false result cancels the click, so the box keeps its previous state.
                if (!manager.SetStartingOperation(check, itemEvent.CurrentForm))
                {
                    SetBubbleEvent(false);
                }
                else
                {
                    var ds = itemEvent.CurrentForm.DataSources;
                    var items = itemEvent.CurrentForm.Items;
                    
                    // When the change is accepted, the "OQty" source is reset to zero.
                    ds.UserDataSources.Item("OQty").ValueEx = "0";
                    
                }
                // Cleared so the next user click is handled again.
                startingOperationCheckedGuard = false;
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only if the before-handler recorded that the box should end up checked, and
            // then forces it checked.
            if (itemEvent.ItemUID == "stOCbx" &&
                startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
            {
                // The guard is set while the code changes the box, so that both click handlers
                // skip any events this change raises.
                startingOperationCheckedGuard = true;
                ((CheckBox)itemEvent.CurrentForm.Items.Item("stOCbx").Specific).Checked = true;
                startingOperationCheckedGuard = false;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "2")
            {
                var manager = GetManager(FormUID);
                // The manager is told after the press has gone through.
                manager.Cancel();
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var manager = GetManager(FormUID);
                // A true result from Save stops the event from bubbling, so the default handling
                // of item "1" does not run afterwards.
                if (manager.Save(itemEvent.CurrentForm))
                {
                    SetBubbleEvent(false);
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the relation form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
        }


    }
}
