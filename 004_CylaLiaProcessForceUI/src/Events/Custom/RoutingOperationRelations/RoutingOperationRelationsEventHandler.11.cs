/*
 * Handles item events for forms of type "DORBEFEN_RtgOprRel" and hands the work to a
 * RoutingOperationRelationManager stored per form under "RtgRelManager". Choose-from-list on the
 * OprCode column fills the form's "CFL" table with available operations and opens a multi-select
 * DataSelectorForm; the picked rows come back through OnDataSelectionAfter. Clicks on the
 * starting-operation checkbox are checked before they happen and forced after, using two fields
 * shared by both click handlers. The Cancel and OK buttons are passed on to the manager's Cancel
 * and Save.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The as cast gives null when the stored resource is not this manager type, and no caller
        /// checks for null, so the manager must be registered for the form before events arrive.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            return FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "OprCode")
            {
                var RtgMgr = GetManager(FormUID);
                DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Clearing first stops rows from an earlier open from staying in the list; row
                // then follows the index of each newly added row.
                dt.Rows.Clear();
                int row = 0;

                foreach (var ope in RtgMgr.GetAvailbleOperations())
                {
                    // The cast throws if an available operation does not implement
                    // IBaseOperationRelation.
                    var relationBean = (API.Common.RoutingOperationRelations.IBaseOperationRelation)ope;
                    dt.Rows.Add();


                    dt.SetValue("U_OprCode", row, relationBean.U_OprCode);
                    dt.SetValue("U_LineNum", row, relationBean.U_LineNum);
                    dt.SetValue("Seq", row, relationBean.U_OprSequence);
                    dt.SetValue("OprName", row, ItemUtils.Technology.GetOperationName("", relationBean.U_OprCode));
                    row++;
                }

                // Stops the default choose-from-list so that only the selector form is shown.
                SetBubbleEvent(false);
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = dt;
                DataSelectorForm.MultipleSelection = true;
                DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
                // Captions follow the order in which values are set above; the LineNum caption is
                // not translated.
                DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum" ,Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPRPName") };
                DataSelectorForm.OpenForm("Relations", itemEvent, true);

            }

        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            RoutingOperationRelationManager RtgMgr = GetManager(FormUID);
            // An empty selection leaves both the relations and the form mode unchanged.
            if (evargs.Values.Any())
            {
                RtgMgr.ChoseFromListAfter(FormUID, evargs);
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }

        }

        /// <summary>
        /// These fields belong to the handler instance, not to a form, so every form of this type
        /// shares them.
        /// </summary>
        bool startingOperationCheckBoxShouldBeChecked = false;
        bool startingOperationCheckedGuard = false;

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckedGuard == false)
            {
                startingOperationCheckedGuard = true;
                // The Before event still sees the old state, so the negation gives the state after
                // the click: unchecked gives true.
                var isChecked = !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;
                startingOperationCheckBoxShouldBeChecked = isChecked;
                // A rejected change cancels the click, which leaves the checkbox as it was; an
                // accepted one resets OQty to "0".
                if (GetManager(FormUID).SetStartingOperation(isChecked, itemEvent.CurrentForm) == false)
                {
                    SetBubbleEvent(false);
                }
                else
                {
                    var ds = itemEvent.CurrentForm.DataSources;
                    var it = itemEvent.CurrentForm.Items;
                    ds.UserDataSources.Item("OQty").ValueEx = "0";
                }
                startingOperationCheckedGuard = false;

            }

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Sets the box checked again after the click when it should be checked; the guard
            // stops this change from being handled as a new click.
            if (itemEvent.ItemUID == "stOCbx" && this.startingOperationCheckBoxShouldBeChecked == true && startingOperationCheckedGuard == false)
            {
                startingOperationCheckedGuard = true;
                (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox).Checked = true;
                startingOperationCheckedGuard = false;
            }

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "2") //Cancel
            {
                GetManager(FormUID).Cancel();
            }

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // OK's default handling is suppressed only when Save returns true.
            if (itemEvent.ItemUID == "1" && GetManager(FormUID).Save(itemEvent.CurrentForm))
            {

                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel");
        }

    }
}
