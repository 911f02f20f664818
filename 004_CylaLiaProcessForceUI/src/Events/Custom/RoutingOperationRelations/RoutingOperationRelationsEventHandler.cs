/*
 * Handles UI events for the routing operation relations form. A manager object kept per form in
 * FormDataHolder does the data work, and these handlers feed it user actions. Choosing from the
 * operation code column builds a list of candidate operations, including those from phantom item
 * bills of materials, and opens a single-selection data selector. The selection comes back through
 * OnDataSelectionAfter to the manager. The starting-operation checkbox is changed through the
 * manager, with two shared fields coordinating the before and after click handlers. Item "1" saves
 * through the manager and item "2" cancels.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Uses an as cast, so the result is null when nothing is stored for the form or the stored
        /// object is another type; the handlers below use it directly.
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
                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                // Clears earlier rows so reopening the selector does not add to a previous list.
                dataTable.Rows.Clear();
                // Row index shared by both loops, so phantom operations come first and the
                // manager's own available operations follow.
                var i = 0;
                if (manager.UDO is IBillOfMaterial)
                {
                    // Only phantom items on input/output lines with the same routing, routing
                    // operation line and operation code as the manager's current operation are
                    // considered.
                    foreach (var phantom in (manager.UDO as IBillOfMaterial).RoutingsOperationInputOutput
                        .Where(p =>
                            CostingTools.IsPhantom(string.Empty, p.U_ItemCode)
                            && p.U_RtgCode == (manager.Operation as IBillOfMaterialRoutingOperations).U_RtgCode
                            && p.U_RtgOprCode == (manager.Operation as IBillOfMaterialRoutingOperations).U_RtgOprCode
                            && p.U_OprCode == manager.Operation.U_OprCode))
                    {
                        // A phantom item that already has a relation is not offered again.
                        if (manager.Relations.Any(p =>
                                (p as IBillOfMaterialRoutingOperationRelations).U_PhantomItemCode == phantom.U_ItemCode))
                            continue;

                        // The phantom's base line is matched to a BOM item line to get its
                        // revision; with no matching item, or no BOM code for that item and
                        // revision, the phantom is skipped.
                        var bomItem = (manager.UDO as IBillOfMaterial).Items
                            .FirstOrDefault(p => p.U_LineNum == phantom.U_BaseLine);
                        if (bomItem == null)
                            continue;

                        var bomCode = ItemUtils.Technology.GetBomCode(string.Empty, phantom.U_ItemCode, bomItem.U_Revision);
                        if (string.IsNullOrEmpty(bomCode))
                            continue;

                        // Loads the phantom item's own bill of materials so its routing operations
                        // can be listed.
                        IBillOfMaterial phantomBom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
                        phantomBom.GetByKey(bomCode);

                        foreach (var routingOperation in phantomBom.RoutingOperations)
                        {
                            // Operations with the same operation code as the current one are left
                            // out.
                            if (routingOperation.U_OprCode == manager.Operation.U_OprCode)
                                continue;

                            dataTable.Rows.Add();
                            dataTable.SetValue(nameof(IBaseOperationRelation.U_OprCode), i, routingOperation.U_OprCode);
                            dataTable.SetValue(nameof(IBillOfMaterialRoutingOperations.U_LineNum), i,
                                routingOperation.U_LineNum);
                            dataTable.SetValue("Seq", i,
                                routingOperation.U_OprSequence);
                            dataTable.SetValue("OprName", i,
                                ItemUtils.Technology.GetOperationName("", routingOperation.U_OprCode));
                            // These two columns let the selection identify which phantom a row
                            // came from; ordinary rows get empty strings below.
                            dataTable.SetValue("PhantomItemCode", i, phantomBom.U_ItemCode);
                            dataTable.SetValue("PhantomOprCode", i, routingOperation.U_OprCode);
                            i++;
                        }
                    }
                }

                foreach (var operation in manager.GetAvailbleOperations())
                {
                    // Each available operation is cast to IBaseOperationRelation to read its code,
                    // line number and sequence.
                    var op = (IBaseOperationRelation)operation;
                    dataTable.Rows.Add();
                    dataTable.SetValue(nameof(IBaseOperationRelation.U_OprCode), i, op.U_OprCode);
                    dataTable.SetValue(nameof(IBillOfMaterialRoutingOperations.U_LineNum), i,
                        op.U_LineNum);
                    dataTable.SetValue("Seq", i,
                        op.U_OprSequence);
                    dataTable.SetValue("OprName", i,
                        ItemUtils.Technology.GetOperationName("", op.U_OprCode));
                    dataTable.SetValue("PhantomItemCode", i, string.Empty);
                    dataTable.SetValue("PhantomOprCode", i, string.Empty);
                    i++;
                }

                // Stops the standard choose-from-list so the custom selector opens in its place.
                SetBubbleEvent(false);
                DataSelectorForm.FormUid = itemEvent.FormUID;
                DataSelectorForm.DataTable = dataTable;
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                // Four visible columns with captions for operation code, line number, sequence and
                // operation name.
                DataSelectorForm.GridVisibles = new[] {true, true, true, true};
                DataSelectorForm.GridCaptions = new[]
                    {Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum",
                        Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), Translation.GetTranslatedMessage("DORBEFEN_OPRPName")};
                DataSelectorForm.OpenForm("Relations", itemEvent, true);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            var manager = GetManager(FormUID);
            // An empty selection changes nothing; otherwise the manager applies it and the form is
            // switched to update mode.
            if (evargs.Values.Any())
            {
                manager.ChoseFromListAfter(FormUID, evargs);
                ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The guard skips this logic while it is already running.
            if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                var currentState =
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;
                // The click has not yet toggled the box, so the intended state is the opposite of
                // the current one; it is kept for OnClickAfter.
                startingOperationCheckBoxShouldBeChecked = !currentState;
                // If the manager rejects the change, the click is stopped so the box keeps its
                // state; if it accepts, the OQty data source is reset to "0".
                if (!GetManager(FormUID).SetStartingOperation(!currentState, itemEvent.CurrentForm))
                    SetBubbleEvent(false);
                else
                {
                    var dataSources = itemEvent.CurrentForm.DataSources;
                    dataSources.UserDataSources.Item("OQty").ValueEx = "0";
                }

                startingOperationCheckedGuard = false;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        { 
            // When the intended state was checked, the box is set checked again after the click,
            // with the guard raised around the change.
            if (itemEvent.ItemUID == "stOCbx" &&
                startingOperationCheckBoxShouldBeChecked &&
                !startingOperationCheckedGuard)
            {
                startingOperationCheckedGuard = true;
                (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox)
                    .Checked = true;
                startingOperationCheckedGuard = false;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "2" cancels the manager's pending changes after the press.
            if (itemEvent.ItemUID == "2") 
                GetManager(FormUID).Cancel();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Item "1" saves before the standard press; a true result from Save stops the
                // standard processing.
                if (GetManager(FormUID).Save(itemEvent.CurrentForm)) SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of the routing operation relations type.
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
        }
    }
}
