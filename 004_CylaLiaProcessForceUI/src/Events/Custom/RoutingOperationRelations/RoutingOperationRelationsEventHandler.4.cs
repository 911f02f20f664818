/*
 * Handles item events for forms whose type is "DORBEFEN_RtgOprRel" and hands the real work to a
 * per-form RoutingOperationRelationManager. A choose-from-list on the "OprCode" column fills the
 * "CFL" table with the available operations and opens a multi-select data selector in place of the
 * standard list. The picked rows come back through OnDataSelectionAfter. Clicks on the "stOCbx"
 * checkbox are checked with the manager, and two instance flags carry state from the before-click
 * event to the after-click event. Button "1" saves through the manager and button "2" cancels.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    public partial class RoutingOperationRelationsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Fetches the manager stored for this form under "RtgRelManager"; the `as` cast gives null
        /// if that resource is not a RoutingOperationRelationManager.
        /// </summary>
        internal RoutingOperationRelationManager GetManager(string FormUID)
        {

            try
            {
                return FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
            }
            catch (Exception exception)
            {
                throw;
            }

        }
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "OprCode")
                {
                    RoutingOperationRelationManager manager = GetManager(FormUID);
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
                    // Clearing first makes the table hold only the current available operations,
                    // not rows left from an earlier open.
                    dataTable.Rows.Clear();
                    // Rows are appended in order, so i is the index of the row just added: the
                    // first operation fills row 0, the second row 1.
                    var i = 0;
                    foreach (var op in manager.GetAvailbleOperations())
                    {
                        var relation = (CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation)op;
                        dataTable.Rows.Add();
                        dataTable.SetValue("U_OprCode", i, relation.U_OprCode);
                        dataTable.SetValue("U_LineNum", i, relation.U_LineNum);
                        dataTable.SetValue("Seq", i, relation.U_OprSequence);
                        dataTable.SetValue("OprName", i, API.Tools.ItemUtils.Technology.GetOperationName("", relation.U_OprCode));
                        i++;
                    }
                    // Stops the standard choose-from-list so only the custom selector below opens.
                    SetBubbleEvent(false);
                    // The selector is configured through these static members, so they must all be
                    // set before OpenForm is called.
                    Forms.Custom.DataSelector.DataSelectorForm.FormUid = itemEvent.FormUID;
                    Forms.Custom.DataSelector.DataSelectorForm.DataTable = dataTable;
                    Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = true;
                    Forms.Custom.DataSelector.DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
                    // Four visibility flags and four captions match the four columns filled above:
                    // U_OprCode, U_LineNum, Seq and OprName.
                    Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new[] { true, true, true, true };
                    Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPRPName") };
                    Forms.Custom.DataSelector.DataSelectorForm.OpenForm("Relations", itemEvent, true);
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            try
            {
                var manager = GetManager(FormUID);
          
           
                // An empty selection leaves both the manager and the form mode unchanged.
                if (evargs.Values.Any())
                {
                    manager.ChoseFromListAfter(FormUID, evargs);
                    // Switches the form to update mode after the manager has applied the picked
                    // operations.
                    ConnectionHolder.Application.Forms.Item(FormUID).Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The guard keeps this handler from running again while the checkbox is handled
                // here.
                if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard)
                {
                    startingOperationCheckedGuard = true;
                    // In the before event the box still shows its old state, so the negation gives
                    // the state the click would produce; an unchecked box gives true.
                    var isChecked = !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.CheckBox).Checked;
                    // Remembered so OnClickAfter can re-apply the checked state.
                    startingOperationCheckBoxShouldBeChecked = isChecked;
                    var result = GetManager(FormUID).SetStartingOperation(isChecked, itemEvent.CurrentForm);
                    // When the manager refuses, the click is blocked and the box keeps its old
                    // state.
                    if (result == false)
                    {
                        this.SetBubbleEvent(false);
                    }
                    else
                    {
                        
                        var ds = itemEvent.CurrentForm.DataSources;
                        var items = itemEvent.CurrentForm.Items;

                        // When the change is accepted, the "OQty" user data source is reset to
                        // "0".
                        ds.UserDataSources.Item("OQty").ValueEx = "0";
                    }
                    startingOperationCheckedGuard = false;
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // After a click that should have checked the box, the box is set to checked
                // directly; the guard covers this programmatic change.
                if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
                {
                    startingOperationCheckedGuard = true;
                    (itemEvent.CurrentForm.Items.Item("stOCbx").Specific as SAPbouiCOM.CheckBox).Checked = true;
                    startingOperationCheckedGuard = false;
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // When button "2" has been pressed, the manager is told to cancel.
                if (itemEvent.ItemUID == "2")
                {
                    var rtgRelManager = GetManager(FormUID);
                    rtgRelManager.Cancel();
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    var rtgRelManager = GetManager(FormUID);
                    // A true result from Save stops the form's own handling of button "1"; false
                    // lets it go on.
                    if (rtgRelManager.Save(itemEvent.CurrentForm) == true)
                        this.SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Only forms of this type are handled; every other form type returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel" ? true : false;
        }


    }
}
