/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_RtgOprRel", passing the work to
 * a per-form manager stored in FormDataHolder under "RtgRelManager". Choosing from the OprCode
 * column replaces the standard list with a multi-select data selector filled from the manager's
 * available operations. The selection returns through OnDataSelectionAfter, which hands it to the
 * manager and puts the form in update mode. Clicks on the starting-operation check box are checked
 * by the manager in the before phase and re-applied in the after phase, with two instance fields
 * carrying state between them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.Core.Translations;

    [LogSession("ProcessForce")]
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            // The as-cast gives null when nothing is stored for this form or the stored object is
            // another type.
            return FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "OprCode")
            {
                var manager = this.GetManager(FormUID);

                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Clearing first makes each opening show only the current list, so row indexes
                // start at zero.
                dataTable.Rows.Clear();

                // Rows.Add appends after the clear, so rowCounter is the index of the new row; the
                // third operation lands in row 2.
                int rowCounter = 0;
                var availableOperations = manager.GetAvailbleOperations();
                foreach (var operation in availableOperations)
                {
                    var baseOperation = (IBaseOperationRelation)operation;
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_OprCode", rowCounter, baseOperation.U_OprCode);
                    dataTable.SetValue("U_LineNum", rowCounter, baseOperation.U_LineNum);
                    dataTable.SetValue("Seq", rowCounter, baseOperation.U_OprSequence);
                    dataTable.SetValue("OprName", rowCounter, ProcessForce.API.Tools.ItemUtils.Technology.GetOperationName("", baseOperation.U_OprCode));
                    ++rowCounter;
                }
                // Cancelling the bubble stops SAP's own choose-from-list, so only the data
                // selector opens.
                SetBubbleEvent(false);
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = dataTable;
                DataSelectorForm.MultipleSelection = true;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                // Both arrays hold four entries, matching the four columns set above in the same
                // order.
                DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
                DataSelectorForm.GridCaptions = new string[] { 
                    Translation.GetTranslatedMessage("DORBEFEN_OprCode"),
                    ("LineNum"),
                    Translation.GetTranslatedMessage("DORBEFEN_Sequnce"),
                    Translation.GetTranslatedMessage("DORBEFEN_OPRPName") 
                };
                DataSelectorForm.OpenForm("Relations", itemEvent, true);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            var manager = this.GetManager(FormUID);
            // An empty selection leaves the form untouched and does not switch it to update mode.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        /// <summary>
        /// Holds the state the last click was moving the check box to, so the after phase can
        /// re-apply it.
        /// </summary>
        private bool startingOperationCheckBoxShouldBeChecked;
        /// <summary>
        /// Set while this handler runs for the check box, so click events it causes itself are
        /// ignored.
        /// </summary>
        private bool startingOperationCheckedGuard;

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx" && !this.startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                // The before phase still sees the old state, so negating it gives the state the
                // click asks for.
                startingOperationCheckBoxShouldBeChecked = !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;
                var manager = this.GetManager(FormUID);
                // When the manager refuses, the click is cancelled and the box keeps its state;
                // when it accepts, OQty is reset to "0".
                if (!manager.SetStartingOperation(startingOperationCheckBoxShouldBeChecked, itemEvent.CurrentForm))
                    SetBubbleEvent(false);
                else
                {
                    var df = itemEvent.CurrentForm.DataSources;
                    var items = itemEvent.CurrentForm.Items;
                    df.UserDataSources.Item("OQty").ValueEx = "0";
                }
                startingOperationCheckedGuard = false;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the click was turning the box on, forcing it checked once SAP has
            // handled the click.
            if (itemEvent.ItemUID == "stOCbx" && this.startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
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
                var manager = this.GetManager(FormUID);
                manager.Cancel();
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "1" saves through the manager, and item "2" above makes the manager cancel.
            if (itemEvent.ItemUID == "1")
            {
                var manager = this.GetManager(FormUID);
                // After a successful save the bubble is cancelled, so SAP's own handling of the
                // button does not run.
                if (manager.Save(itemEvent.CurrentForm))
                {
                    SetBubbleEvent(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of this type are passed to the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
        }
    }
}
