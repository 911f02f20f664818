/*
 * Handles item events for the "DORBEFEN_RtgOprRel" form, delegating the relation logic to a
 * per-form RoutingOperationRelationManager kept in FormDataHolder. Choosing from the list on the
 * OprCode column fills the form's "CFL" table with candidate operations and opens a
 * single-selection DataSelectorForm, whose result goes back to the manager in
 * OnDataSelectionAfter. Clicks on the starting-operation checkbox go through the manager, with two
 * instance fields carrying state from the before-click handler to the after-click handler. Item
 * "1" saves and item "2" cancels through the same manager.
 */
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations {
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public class RoutingOperationRelationsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// Looks up the manager stored for this form under "RtgRelManager"; the "as" cast yields
        /// null when the stored resource is absent or of another type.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID) {
            return FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ColUID == "OprCode") {
                var manager = GetManager(FormUID);
                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Clearing first means rowCount always matches the index of the row just appended
                // by Rows.Add.
                dataTable.Rows.Clear();
                var rowCount = 0;
                // Phantom candidates are offered only when the manager's UDO is a bill of
                // materials.
                if (manager.UDO is IBillOfMaterial) {
                // Keeps input/output lines whose item is a phantom and whose routing code, routing
                // operation code and operation code all match the current operation.
                var phantoms = (manager.UDO as IBillOfMaterial).RoutingsOperationInputOutput.Where(p => CostingTools.IsPhantom(string.Empty, p.U_ItemCode) && p.U_RtgCode == (manager.Operation as IBillOfMaterialRoutingOperations).U_RtgCode && p.U_RtgOprCode == (manager.Operation as IBillOfMaterialRoutingOperations).U_RtgOprCode && p.U_OprCode == manager.Operation.U_OprCode);
                foreach (var phantom in phantoms) {
                    // A phantom that already appears in a relation through U_PhantomItemCode is
                    // skipped, so its operations are never listed twice.
                    if (!manager.Relations.Any(p => (p as IBillOfMaterialRoutingOperationRelations).U_PhantomItemCode == phantom.U_ItemCode)) {
                        var bomCode = ItemUtils.Technology.GetBomCode(string.Empty, phantom.U_ItemCode, phantom.U_RevCode);
                        // A phantom with no bill of materials code for its item and revision
                        // contributes no rows.
                        if (!string.IsNullOrEmpty(bomCode)) {
                            IBillOfMaterial additionalBOM = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials);
                            additionalBOM.GetByKey(bomCode);
                            foreach (var opr in additionalBOM.RoutingOperations) {
                                // Skips operations with the current operation's own code. For
                                // example, a phantom BOM with three operations, one sharing that
                                // code, adds rows 0 and 1, and rowCount becomes 2.
                                if (opr.U_OprCode == manager.Operation.U_OprCode) continue;
                                dataTable.Rows.Add();
                                dataTable.SetValue("U_OprCode", rowCount, opr.U_OprCode);
                                dataTable.SetValue("U_LineNum", rowCount, opr.U_LineNum);
                                dataTable.SetValue("Seq", rowCount, opr.U_OprSequence);
                                dataTable.SetValue("OprName", rowCount, ItemUtils.Technology.GetOperationName(string.Empty, opr.U_OprCode));
                                dataTable.SetValue("PhantomItemCode", rowCount, additionalBOM.U_ItemCode);
                                dataTable.SetValue("PhantomOprCode", rowCount, opr.U_OprCode);
                                rowCount++;
                            }
                        }
                    }
                }
                }
                // Regular operations follow the phantom rows, continuing from rowCount and leaving
                // both phantom columns empty to tell them apart.
                foreach (var opr in manager.GetAvailbleOperations()) {
                    var operation = (opr as CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation);
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_OprCode", rowCount, operation.U_OprCode);
                    dataTable.SetValue("U_LineNum", rowCount, operation.U_LineNum);
                    dataTable.SetValue("Seq", rowCount, operation.U_OprSequence);
                    dataTable.SetValue("OprName", rowCount, ItemUtils.Technology.GetOperationName(string.Empty, operation.U_OprCode));
                    dataTable.SetValue("PhantomItemCode", rowCount, string.Empty);
                    dataTable.SetValue("PhantomOprCode", rowCount, string.Empty);
                    rowCount++;
                }
                // Cancels the default choose-from-list handling so that only the custom selector
                // opens.
                SetBubbleEvent(false);
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = dataTable;
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
                DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum", Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), Translation.GetTranslatedMessage("DORBEFEN_OPRPName") };
                DataSelectorForm.OpenForm("Relations", itemEvent, true);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs) {
            var manager = GetManager(FormUID);
            // An empty selection changes nothing and leaves the form mode as it was.
            if (evargs.Values.Any()) {
                manager.ChoseFromListAfter(FormUID, evargs);
                // Update mode is set only after the manager has applied the chosen relation.
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        /// <summary>
        /// Set before the click as the inverse of the checkbox's current state, then read by
        /// OnClickAfter to decide whether to force the box on.
        /// </summary>
        bool startingOperationCheckBoxShouldBeChecked = false;
        /// <summary>
        /// While true, both click handlers skip the checkbox, so a click event reached during their
        /// own work is ignored.
        /// </summary>
        bool startingOperationCheckedGuard = false;

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard) {
                startingOperationCheckedGuard = true;
                var newValue = ! (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;
                startingOperationCheckBoxShouldBeChecked = newValue;
                // When the manager rejects the change, the click is cancelled; otherwise the
                // "OQty" user data source is reset to "0".
                if (!GetManager(FormUID).SetStartingOperation(newValue, itemEvent.CurrentForm)) {
                    SetBubbleEvent(false);
                } else {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("OQty").ValueEx = "0";
                }
                startingOperationCheckedGuard = false;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent){
            // Only when the pending state is checked does the box get forced to true after the
            // click.
            if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard) {
                startingOperationCheckedGuard = true;
                (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox).Checked = true;
                startingOperationCheckedGuard = false;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            // Item "2" triggers the manager's Cancel after the press has been handled.
            if (itemEvent.ItemUID == "2") {
                var manager = GetManager(FormUID);
                manager.Cancel();
            }
        }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "1") {
                var manager = GetManager(FormUID);
                // The press on item "1" is cancelled whenever Save returns true.
                if (manager.Save(itemEvent.CurrentForm)) {
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Limits this handler to events from forms of type "DORBEFEN_RtgOprRel".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
    }
}
