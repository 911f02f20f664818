/*
 * Drives the routing operation relations form through its manager, which is stored per form under
 * "RtgRelManager" and fetched on every event. Choosing from the operation code column fills the
 * form's "CFL" table with the operations the manager offers and opens a multi-select data
 * selector. The rows picked there go back to the manager, and the form switches to update mode. A
 * click on the starting-operation checkbox is first checked by the manager and then forced back to
 * checked when needed. Items "1" and "2" pass to the manager's Save and Cancel.
 */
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
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The "as" cast yields null when the stored resource is missing or of another type, and
        /// callers use the result unchecked, so the manager must be registered before any event
        /// arrives.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            var manager = FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
            return manager;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "OprCode")
            {
                var manager = GetManager(FormUID);
                var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Rows are cleared so that reopening the list does not append to the previous run;
                // idx then matches the index of each newly added row.
                dt.Rows.Clear();
                var idx = 0;
                foreach (IOperationTask task in manager.GetAvailbleOperations())
                {
                    var item = task as IBaseOperationRelation;
                    dt.Rows.Add();
                    dt.SetValue("U_OprCode", idx, item.U_OprCode);
                    dt.SetValue("U_LineNum", idx, item.U_LineNum);
                    dt.SetValue("Seq", idx, item.U_OprSequence);
                    dt.SetValue("OprName", idx, ItemUtils.Technology.GetOperationName("", item.U_OprCode));
                    idx++;
                }

                // Cancels the standard choose-from-list so only the data selector opens.
                SetBubbleEvent(false);
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = dt;
                DataSelectorForm.MultipleSelection = true;
                DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                // One visibility flag and one caption for each of the four columns filled above.
                DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
                DataSelectorForm.GridCaptions = new string[] {
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OprCode"),
                    "LineNum",
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Sequnce"),
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPRPName"),
                };
                DataSelectorForm.OpenForm("Relations", itemEvent, true);
            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            var manager = GetManager(FormUID);
            // An empty selection changes nothing and leaves the form mode as it was.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                // Before the click takes effect the box still shows its old state, so the negation
                // is the value it is about to get: an unchecked box gives true.
                var checkboxValue = !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.CheckBox).Checked;
                startingOperationCheckBoxShouldBeChecked = checkboxValue;
                // If the manager rejects the change, the click is cancelled and the box keeps its
                // state.
                if (!GetManager(FormUID).SetStartingOperation(checkboxValue, itemEvent.CurrentForm))
                    SetBubbleEvent(false);
                else
                {
                    var dataSources = itemEvent.CurrentForm.DataSources;
                    var items = itemEvent.CurrentForm.Items;
                    // Once the manager accepts the change, the "OQty" user data source is reset to
                    // "0".
                    dataSources.UserDataSources.Item("OQty").ValueEx = "0";
                }
                startingOperationCheckedGuard = false;
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Re-checks the box after the click when the before-handler recorded that it should
            // end up checked. The guard is held during the assignment so these handlers skip any
            // click events it raises.
            if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as SAPbouiCOM.CheckBox).Checked = true;
                startingOperationCheckedGuard = false;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Cancel runs only after the default handling of item "2".
            if (itemEvent.ItemUID == "2")
                GetManager(FormUID).Cancel();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var result = GetManager(FormUID).Save(itemEvent.CurrentForm);
                // A true result from Save suppresses the default handling of item "1"; a false
                // result lets it proceed.
                if (result)
                    SetBubbleEvent(false);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
        }
    }
}
