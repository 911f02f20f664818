/*
 * Handles item events for the routing operation relation form, whose per-form state lives in a
 * manager fetched from FormDataHolder under "RtgRelManager". A choose-from-list on the operation
 * code column builds a candidate table and opens a single-selection data selector instead of the
 * standard list. The chosen row is handed back to the manager, and the form moves to update mode.
 * Clicks on the starting-operation checkbox use two shared fields to carry the intended state from
 * the before-click to the after-click handler. Items 1 and 2 route to the manager's Save and
 * Cancel.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    using System.Linq;

    using CylaLia.Core;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.Costing;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The as-cast yields null when nothing, or another type, is stored for the form, and every
        /// handler below dereferences the result directly.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {
            return CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the operation code column is replaced by the data selector, and other
            // choose-from-list events proceed untouched.
            if (itemEvent.ColUID != "OprCode")
                return;

            var manager = GetManager(FormUID);
            var table = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
            // The form's CFL table is reused, so old rows are cleared. i is the next row index
            // shared by both loops, so phantom rows come first: two phantom operations fill rows 0
            // and 1, and ordinary operations start at 2.
            table.Rows.Clear();
            var i = 0;
            // Parent Phantom Child Operations
            if (manager.UDO is IBillOfMaterial)
            {
                // Only for a bill of materials, this selects phantom-item input/output lines that
                // belong to the same routing, routing operation and operation code as the
                // manager's current operation.
                foreach (var phantom in (manager.UDO as IBillOfMaterial).RoutingsOperationInputOutput.Where(p => CostingTools.IsPhantom(string.Empty, p.U_ItemCode) &&
                                                                       p.U_RtgCode == (manager.Operation as IBillOfMaterialRoutingOperations).U_RtgCode &&
                                                                       p.U_RtgOprCode == (manager.Operation as IBillOfMaterialRoutingOperations).U_RtgOprCode &&
                                                                       p.U_OprCode == manager.Operation.U_OprCode))
                {
                    // A phantom item already named in an existing relation is skipped, so its
                    // operations are not offered again.
                    if (!manager.Relations.Any(p => (p as IBillOfMaterialRoutingOperationRelations).U_PhantomItemCode == phantom.U_ItemCode))
                    {
                        // The phantom's BOM line is found by matching its base line to U_LineNum,
                        // and that line's revision picks which BOM of the phantom item is loaded.
                        var phantomBomItem = (manager.UDO as IBillOfMaterial).Items.FirstOrDefault(p => p.U_LineNum == phantom.U_BaseLine);
                        if (phantomBomItem != null)
                        {
                            var phantomBomCode = ItemUtils.Technology.GetBomCode(string.Empty, phantom.U_ItemCode, phantomBomItem.U_Revision);
                            if (!string.IsNullOrEmpty(phantomBomCode))
                            {
                                IBillOfMaterial phantomBom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Technology);
                                phantomBom.GetByKey(phantomBomCode);
                                foreach (var routingOperation in phantomBom.RoutingOperations)
                                {
                                    // Operations with the current operation's code are left out,
                                    // so an operation is not offered as related to its own code.
                                    if (routingOperation.U_OprCode == manager.Operation.U_OprCode)
                                        continue;
                                    // Each row is appended first and then filled at index i.
                                    table.Rows.Add(1);
                                    table.SetValue("U_OprCode", i, routingOperation.U_OprCode);
                                    table.SetValue("U_LineNum", i, routingOperation.U_LineNum);
                                    table.SetValue("Seq", i, routingOperation.U_OprSequence);
                                    table.SetValue("OprName", i, ItemUtils.Technology.GetOperationName(string.Empty, routingOperation.U_OprCode));
                                    // The phantom columns mark a row as coming from a phantom BOM,
                                    // while ordinary rows below leave them empty.
                                    table.SetValue("PhantomItemCode", i, phantomBom.U_ItemCode);
                                    table.SetValue("PhantomOprCode", i, routingOperation.U_OprCode);
                                    i++;
                                }
                            }
                        }
                    }
                }
            }

            foreach (var operation in manager.GetAvailbleOperations())
            {
                // A direct cast, so an available operation not implementing IBaseOperationRelation
                // throws here.
                var operationRelation = (IBaseOperationRelation)operation;
                table.Rows.Add(1);
                table.SetValue("U_OprCode", i, operationRelation.U_OprCode);
                table.SetValue("U_LineNum", i, operationRelation.U_LineNum);
                table.SetValue("Seq", i, operationRelation.U_OprSequence);
                table.SetValue("OprName", i, ItemUtils.Technology.GetOperationName(string.Empty, operationRelation.U_OprCode));
                table.SetValue("PhantomItemCode", i, string.Empty);
                table.SetValue("PhantomOprCode", i, string.Empty);
                i++;
            }
            // Cancelling the bubble stops the standard list from opening, since the data selector
            // takes its place.
            SetBubbleEvent(false);
            DataSelectorForm.FormUid = itemEvent.FormUID;
            DataSelectorForm.DataTable = table;
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
            // Four entries are given, in the same order as the first four columns filled above.
            DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum", Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), Translation.GetTranslatedMessage("DORBEFEN_OPRPName") };
            // The user's choice comes back through OnDataSelectionAfter.
            DataSelectorForm.OpenForm("Relations", itemEvent, true);
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            var manager = GetManager(FormUID);
            // An empty selection, such as a closed selector, leaves the manager and form mode
            // unchanged.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The guard keeps the handler from reacting while this code itself changes the
            // checkbox.
            if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                // Before the click is applied, Checked still holds the old state, so its negation
                // is the requested one: unchecked gives check = true.
                var check = !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;
                startingOperationCheckBoxShouldBeChecked = check;

                // A false result from the manager cancels the click, so the checkbox keeps its old
                // state.
                if (!GetManager(FormUID).SetStartingOperation(check, itemEvent.CurrentForm))
                {
                    SetBubbleEvent(false);
                }
                else
                {
                    var datasources = itemEvent.CurrentForm.DataSources;
                    var items = itemEvent.CurrentForm.Items;
                    // When the change is accepted, the OQty user data source is reset to "0".
                    datasources.UserDataSources.Item("OQty").ValueEx = "0";

                }

                startingOperationCheckedGuard = false;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // If the before-click handler asked for a checked box, it is forced to checked here.
            // The guard is set so any click raised by this assignment is ignored by both handlers,
            // and the intended-state field stays set until the next before-click.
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
                // This runs after item 2 has been pressed, letting the manager undo its pending
                // changes.
                GetManager(FormUID).Cancel();
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // A true result from Save cancels the bubble, so the form's default handling of
                // item 1 does not run after the manager has saved.
                if (GetManager(FormUID).Save(itemEvent.CurrentForm))
                {
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// The form type matched here is the same string given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
    }
}
