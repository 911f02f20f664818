/*
 * Handles item events for forms of type DORBEFEN_RtgOprRel, passing the real work to a per-form
 * RoutingOperationRelationManager stored in FormDataHolder under "RtgRelManager". Choosing from
 * the OprCode column fills the form's "CFL" data table with the manager's available operations and
 * opens a multi-select data selector instead of the standard list. The chosen values go back to
 * the manager and put the form into update mode. The two starting-operation properties carry state
 * from the before-click handler to the after-click handler, and items "1" and "2" call the
 * manager's Save and Cancel.
 */
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils.Technology;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools.DataSelector;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            // The `as` cast gives null when the stored resource is not a
            // RoutingOperationRelationManager, and the callers below use the result without a null
            // check.
            RoutingOperationRelationManager routingOperationManager = FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
            return routingOperationManager;
        }

        [Log(AttributeExclude = false,DefaultLevel = LogLevel.Trace)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "OprCode")
            {
                var manager = GetManager(FormUID);

                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Clearing first keeps rows from an earlier opening of the selector out of the
                // list.
                dataTable.Rows.Clear();
                int row = 0;

                foreach (var item in manager.GetAvailbleOperations())
                {
                    IBaseOperationRelation availbleOperation = (IBaseOperationRelation)(object)item;

                    // Each pass appends one row, and `row` indexes it. For example, the third
                    // available operation is written to row 2.
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_OprCode", row, availbleOperation.U_OprCode);
                    dataTable.SetValue("U_LineNum", row, availbleOperation.U_LineNum);
                    dataTable.SetValue("Seq", row, availbleOperation.U_OprSequence);
                    dataTable.SetValue("OprName", row, ItemUtils.Technology.GetOperationName("", availbleOperation.U_OprCode));

                    row++;
                }

                // Stopping the bubble suppresses the standard choose-from-list, so only the data
                // selector opens.
                this.SetBubbleEvent(false);
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = dataTable;
                DataSelectorForm.MultipleSelection = true;

                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");

                // The four entries here and in GridCaptions follow the order of the four columns
                // filled above: code, line number, sequence and name.
                DataSelectorForm.GridVisibles = new bool[] {
                    true,
                    true,
                    true,
                    true
                };
                DataSelectorForm.GridCaptions = new string[] {
                    Translation.GetTranslatedMessage("DORBEFEN_OprCode"),
                    "LineNum",
                    Translation.GetTranslatedMessage("DORBEFEN_Sequnce"),
                    Translation.GetTranslatedMessage("DORBEFEN_OPRPName")
                };
                DataSelectorForm.OpenForm("Relations", itemEvent, true);
            }
        }

        [Log(AttributeExclude = false, IsExcluded = false, DefaultLevel = LogLevel.Trace)]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            var manager = GetManager(FormUID);

            // An empty selection leaves both the manager and the form mode untouched.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        }


        /// <summary>
        /// While set, both click handlers skip their logic, so any click event raised during their
        /// own changes is ignored.
        /// </summary>
        private bool startingOperationCheckedGuard { get; set; }
        /// <summary>
        /// Holds the state requested in OnClickBefore so that OnClickAfter can re-apply it.
        /// </summary>
        private bool startingOperationCheckBoxShouldBeChecked { get; set; }
        [Log(AttributeExclude = false,DefaultLevel = LogLevel.Trace)]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx")
            {
                if (!startingOperationCheckedGuard)
                {
                    startingOperationCheckedGuard = true;
                    // Before the click takes effect, the requested state is the inverse of the
                    // current one. An unchecked box yields true.
                    var checkboxShouldBeChecked = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked == false;
                    startingOperationCheckBoxShouldBeChecked = checkboxShouldBeChecked;
                    if (!GetManager(FormUID).SetStartingOperation(checkboxShouldBeChecked, itemEvent.CurrentForm))
                    {
                        // If the manager rejects the change, the click is cancelled and the
                        // checkbox keeps its state.
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        (itemEvent.CurrentForm.DataSources.UserDataSources.Item("OQty")).ValueEx = "0";
                    }
                    startingOperationCheckedGuard = false;
                }
            }
        }

        [Log(AttributeExclude = false,DefaultLevel = LogLevel.Trace)]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "stOCbx")
            {
                // Only a request to check is re-applied here. A request to uncheck relies on the
                // click itself.
                if (startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
                {
                    startingOperationCheckedGuard = true;
                    (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox).Checked = true;
                    startingOperationCheckedGuard = false;
                }
            }
        }

        [Log(AttributeExclude = false,DefaultLevel = LogLevel.Trace)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "2")
            {
                // Cancel runs after item "2" has done its own processing.
                GetManager(FormUID).Cancel();
            }
        }

        [Log(AttributeExclude = false, IsExcluded = false, DefaultLevel = LogLevel.Trace)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // When Save returns true, item "1" is not processed further.
                if (GetManager(FormUID).Save(itemEvent.CurrentForm))
                {
                    SetBubbleEvent(false);
                }
            }
        }

        [Log(AttributeExclude = false,DefaultLevel = LogLevel.Trace)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
        }
    }
}
