/*
 * Reacts to item events on an SAP Business One ingredient form before the client applies them,
 * using ApplicationObject to reach the form and its items. Combo events keep the category and
 * planning-type fields in line. Link presses on matrices and link buttons read rows through
 * UIFormHelper into typed lists, pass them to a link handler with InitUITableData and then call
 * OpenForm. Before a task, equipment or part form opens, the ingredient form's items are disabled
 * through UIItemFormeDisabler, keyed by the form's UniqueID.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms.Runner;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using static CylaLia.ProcessForce.Forms.DataAccessObjects.ProductionOrders.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Every override checks the item UID first, so events from any other item on the form pass
    /// through without effect.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// When focus leaves the category combo, the form and combo go to
        /// UIFormHelper.CategoryTypeChanged, so fields that depend on the category are updated
        /// before the next item gets focus.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
                if (itemEvent.ItemUID == Ingredients.CmbCategory)
                {
                    var frm = ApplicationObject.Forms.Item(FormUID);
                    var cmb = frm.Items.Item(itemEvent.ItemUID).Specific as ComboBox;
                    UIFormHelper.CategoryTypeChanged(frm, cmb);
                }
            

        }

        /// <summary>
        /// A planning-type value of "1" is accepted silently only while the ingredient type combo
        /// holds "M". For example, plan "1" with type "M" shows nothing, but plan "1" with any
        /// other type raises the message box.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

                Form frm = ApplicationObject.Forms.Item(FormUID);
                if (itemEvent.ItemUID == Ingredients.PlanningTypeComboBox)
                {
                    ComboBox comboBoxPlanType = frm.Items.Item(Ingredients.PlanningTypeComboBox).Specific as ComboBox;
                    ComboBox comboBoxType = frm.Items.Item(Ingredients.IngredientTypeComboBox).Specific as ComboBox;
                    if (comboBoxPlanType.Value == "1" && comboBoxType.Value != "M")
                    {
                        ApplicationObject.Application.MessageBox("PlanningType can be Mixed only for Ingredients");

                    }

                } 
            
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

                if (itemEvent.ItemUID == "1")
                {
                    var frm = ApplicationObject.Forms.Item(FormUID);

                    var cmb = frm.Items.Item(Ingredients.CmbCategory).Specific as ComboBox;
                }
            
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

                // Work is done only in the pre-event phase: BeforeAction true and ActionSuccess
                // still false.
                if (itemEvent.ActionSuccess == false && itemEvent.BeforeAction == true)
                {
                    var frm = ApplicationObject.Forms.Item(FormUID);
                    if (itemEvent.ItemUID.Equals(UIFormHelper.ItemRowPopupMenu))
                    {

                        // Only a double-click on the "MIX_A" column of the row popup item disables
                        // the form's items; other columns are ignored.
                        if (itemEvent.ColUID == "MIX_A")
                        {
                            CylaLia.Core.UI.UIHelpers.UIItemFormeDisabler.DisableFormItems(frm.UniqueID);


                        }

                    }
                }
            
        }

        /// <summary>
        /// The first two checks are separate ifs, while the remaining branches form one if/else-if
        /// chain keyed on the pressed item, so at most one of them runs.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
                var frm = ApplicationObject.Forms.Item(FormUID);


                if (itemEvent.ItemUID == Ingredients.ChildPlanningTypeMatrix)
                {
                    var mtxSubstrates = frm.Items.Item(Ingredients.ChildPlanningTypeMatrix).Specific as Matrix;
                    List<ChildMemberPlanningType> childPlanningTypeData = UIFormHelper.GetChildMemberPlanningType(frm, mtxSubstrates);

                    ChildPlainingTypeDialogLinkHandler childPlanningDialogLinkHandler = new ChildPlainingTypeDialogLinkHandler();
                    // The data is loaded into the handler before OpenForm, so the dialog opens
                    // already filled with the child planning rows.
                    childPlanningDialogLinkHandler.InitUITableData(childPlanningTypeData);
                    childPlanningDialogLinkHandler.OpenForm();
                }

                if (itemEvent.ItemUID == Ingredients.SubstratesLinkButton)
                {
                    // The pressed item is the link button, but the rows are read from the
                    // substrates matrix, not from the button.
                    var mtxSubstrates = frm.Items.Item(Ingredients.SubstratesMatrix).Specific as Matrix;
                    List<IngredientSubstrateData> substratesData = UIFormHelper.GetIngredientSubstratesData(frm, mtxSubstrates);
                    IngredientSubstrateLinkHandler substrateHandler = new IngredientSubstrateLinkHandler();
                    substrateHandler.InitUITableData(substratesData);
                    substrateHandler.OpenForm();
                }
                if (itemEvent.ItemUID == Ingredients.MatrixTasks)
                {
                    // SAP matrix rows are numbered from 1, so a row below 1 means no data row was
                    // pressed and nothing happens.
                    if (itemEvent.Row < 1)
                        return;
                    var taskCell = frm.Items.Item(Ingredients.MatrixTasks).Specific as Matrix;

                    // The ingredient ID comes from an unbound cell in the task matrix at the
                    // pressed row. An empty value means no task is linked, and the localized
                    // "@NoTaskAssignedToIngr" warning goes to the status bar instead.
                    var idCell = taskCell.GetCellSpecific(UDOMappings.IngridientIDFromTaskInMlist, itemEvent.Row) as CylaLia.Core.UI.UnboundCell;
                    var IngID = idCell.Value.ToString();

                    if (IngID == "" || IngID == null)
                    {
                        ApplicationObject.Application.StatusBar.SetText(CylaLia.Core.ResourceLoader.Instance.GetString("@NoTaskAssignedToIngr"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                    else
                    {
                        // The form's items are disabled before the task form opens. The ID text is
                        // parsed with Convert.ToInt32, so it must be numeric.
                        CylaLia.Core.UI.UIHelpers.UIItemFormeDisabler.DisableFormItems(frm.UniqueID);
                        LinkTask lt = new LinkTask(Convert.ToInt32(IngID));

                        lt.OpenForm();
                    }

                }
                else if (itemEvent.ItemUID == Ingredients.EquipmentMatrix)
                {
                    var categoryCell = frm.Items.Item(Ingredients.CmbCategory).Specific as ComboBox;

                    // Only this branch is wrapped in a try, so errors while reading the matrix or
                    // opening the equipment form go to PF_UIExceptionsHelper.HandleException
                    // instead of leaving the event.
                    try
                    {


                        var matrix = frm.Items.Item(Ingredients.EquipmentMatrix).Specific as Matrix;

                        // An empty equipment matrix shows the same no-task warning text used for
                        // tasks and parts.
                        if (matrix.RowCount < 1)
                        {
                            ApplicationObject.Application.StatusBar.SetText(CylaLia.Core.ResourceLoader.Instance.GetString("@NoTaskAssignedToIngr"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        }
                        else
                        {
                            CylaLia.Core.UI.UIHelpers.UIItemFormeDisabler.DisableFormItems(frm.UniqueID);

                            EquipmentLinkHandler al = new EquipmentLinkHandler();
                            // The flag is false for equipment and true for parts, and the same
                            // flag is passed to InitUITableData. The list and the handler's setup
                            // must therefore agree on which kind of row they hold.
                            List<IngredientEntity> ingredients = UIFormHelper.GetIngredientEntities(frm, false);
                            al.InitUITableData(ingredients, false);
                            al.OpenForm();
                        }
                    }
                    catch (Exception exc)
                    {
                        PF_UIExceptionsHelper.HandleException(exc);
                    }
                }
                else if (itemEvent.ItemUID == Ingredients.PartMatrix)
                {
                    // This mirrors the equipment branch, with PartLinkHandler and the flag set to
                    // true, but without a try/catch.
                    var matrix = frm.Items.Item(Ingredients.PartMatrix).Specific as Matrix;

                    if (matrix.RowCount < 1)
                    {
                        ApplicationObject.Application.StatusBar.SetText(CylaLia.Core.ResourceLoader.Instance.GetString("@NoTaskAssignedToIngr"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                    else
                    {
                        CylaLia.Core.UI.UIHelpers.UIItemFormeDisabler.DisableFormItems(frm.UniqueID);
                        PartLinkHandler partLinkHandler = new PartLinkHandler();
                        List<IngredientEntity> ingredients = UIFormHelper.GetIngredientEntities(frm, true);
                        partLinkHandler.InitUITableData(ingredients, true);
                        partLinkHandler.OpenForm();
                    }

                }
                else if (itemEvent.ItemUID == UIFormHelper.ItemAssigmentMethodMatrixTask && itemEvent.ColUID == "MH_PLNN")
                {
                    // The press comes from the assignment-method matrix's "MH_PLNN" column, but
                    // the ingredient ID is read from the task matrix at the same row number. Both
                    // matrices must therefore list the same rows in the same order.
                    var taskCell = frm.Items.Item(Ingredients.MatrixTasks).Specific as Matrix;

                    var idCell = taskCell.GetCellSpecific(UDOMappings.IngridientIDFromTaskInMlist, itemEvent.Row) as CylaLia.Core.UI.UnboundCell;
                    var IngID = idCell.Value.ToString();
                    // An empty ID shows the no-task warning. Otherwise this opens the same linked
                    // task form as a press on the task matrix itself.
                    if (IngID == "" || IngID == null)
                    {
                        ApplicationObject.Application.StatusBar.SetText(CylaLia.Core.ResourceLoader.Instance.GetString("@NoTaskAssignedToIngr"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                    else
                    {
                        CylaLia.Core.UI.UIHelpers.UIItemFormeDisabler.DisableFormItems(frm.UniqueID);
                        LinkTask lt = new LinkTask(Convert.ToInt32(IngID));

                        lt.OpenForm();
                    }

                }
            
        }
    }
}
