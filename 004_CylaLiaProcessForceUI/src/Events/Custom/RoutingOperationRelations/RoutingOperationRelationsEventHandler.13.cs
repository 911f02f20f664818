/*
 * Drives the routing operation relations form through a per-form RoutingOperationRelationManager
 * kept in FormDataHolder, which makes the actual relation changes. Choosing in the OprCode column
 * is replaced by a multi-select DataSelectorForm filled with the manager's available operations,
 * and the selection is passed back to the manager. The starting-operation check box and buttons
 * "1" and "2" also call the manager. Two shared flags keep the check box handlers from re-entering
 * each other.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Common;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    using SAPbouiCOM;
    using CylaLia.ProcessForce.Scheduling.Task;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.Core.Translations;

    [EnableEvent("DORBEFEN_RtgOprRel")]

    public partial class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The as cast yields null when the resource stored under RtgRelManager is not a
        /// RoutingOperationRelationManager.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            return FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID != "OprCode") return;

            var manager = GetManager(FormUID);

            var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
            // The CFL data table is emptied so only the current available operations are listed.
            // Row i is added before its four values are set, so the first operation lands in row
            // 0.
            dt.Rows.Clear();

            var opTask = manager.GetAvailbleOperations();
            var i = 0;


            foreach (IOperationTask o in opTask)
            {
                var element = (IBaseOperationRelation)o;
                dt.Rows.Add();
                dt.SetValue("U_OprCode", i, element.U_OprCode);
                dt.SetValue("U_LineNum", i, element.U_LineNum);
                dt.SetValue("Seq", i, element.U_OprSequence);
                dt.SetValue("OprName", i, API.Tools.ItemUtils.Technology.GetOperationName("",element.U_OprCode));
                i += 1;
            }
            
            // Cancelling the standard choose-from-list lets the DataSelectorForm replace it; its
            // results arrive in OnDataSelectionAfter.
            SetBubbleEvent(false);

            DataSelectorForm.FormUid = itemEvent.FormUID;
            DataSelectorForm.DataTable = dt;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
            // The four visibility flags and four captions match the four columns filled above, in
            // the same order.
            DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum", Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), Translation.GetTranslatedMessage("DORBEFEN_OPRPName") };
            DataSelectorForm.OpenForm("Relations", itemEvent, true);
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            var manager = GetManager(FormUID);
            // An empty selection changes nothing. Otherwise the manager applies the selection and
            // the form is put into update mode so the change can be saved.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx")
            {
                // The guard drops nested clicks while this handler or OnClickAfter is changing the
                // box.
                if (startingOperationCheckedGuard) return;
                startingOperationCheckedGuard = true;
                var chk = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox;
                // The click has not toggled the box yet, so the requested state is the inverse of
                // Checked. It is kept for OnClickAfter.
                bool isCheked = !chk.Checked;
                startingOperationCheckBoxShouldBeChecked = isCheked;
                var manager = GetManager(FormUID);
                bool res = manager.SetStartingOperation(isCheked, itemEvent.CurrentForm);
                // If the manager refuses, the click is cancelled and the guard is released so the
                // next click is handled.
                if (!res)
                {
                    SetBubbleEvent(false);
                    startingOperationCheckedGuard = false;
                    return;
                }
                var frm = itemEvent.CurrentForm;
                var controls = frm.Items;
                frm.DataSources.UserDataSources.Item("OQty").ValueEx = "0";
                startingOperationCheckedGuard = false;
                return;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the before handler asked for a checked box, the box is set checked again under
            // the guard, so the state after the click matches what the manager accepted.
            if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                var chk = itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox;
                chk.Checked = true;
                startingOperationCheckedGuard = false;
                return;

            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                if (itemEvent.ItemUID == "2")
                {
                    var manager = GetManager(FormUID);
                    // Pressing button "2" lets the manager cancel its pending relation changes.
                    manager.Cancel();
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var manager = GetManager(FormUID);
                // A true result from Save cancels the standard press of button "1", so the form's
                // own handling of that press does not run.
                var result = manager.Save(itemEvent.CurrentForm);
                if (result)
                {
                    SetBubbleEvent(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
        }
    }
}
