/*
 * Reacts to UI item events for the ingredient category form by passing menu-state decisions to
 * MenuHandlesManager and handling two move menu items itself. The choose-from-list, right-click
 * and menu-click handlers call MenuHandlesManager only after IsFormIngredientCategory accepts the
 * form UID. The data add and update handlers call HandleAfterAdd without that check. For the
 * move-first and move-last items, the handler updates the current record, moves the list's data
 * browser and refreshes the edit form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Controllers.Forms;
using CylaLia.ProcessForce.API.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.GeneralData.Ingredient.IngredientCategory;
using CylaLia.ProcessForce.UI.MenuHandles.Forms;
using MenuHandlesManager = CylaLia.ProcessForce.UI.Forms.GeneralData.Ingredient.IngredientCategory.MenuHandlesManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (Forms.GeneralData.Ingredient.IngredientCategory.MenuHandlesManager.IsFormIngredientCategory(FormUID))
            {
                MenuHandlesManager.HandleAddForm(MenuElementOption.BlockWhenRecordIsAdded, MenuElementOption.BlockWhenRecordIsAdded);
                MenuHandlesManager.HandleServices(FormUID);
            }
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (Forms.GeneralData.Ingredient.IngredientCategory.MenuHandlesManager.IsFormIngredientCategory(FormUID))
            {
                MenuHandlesManager.HandleAddAndNotMove(MenuElementOption.BlockWhenRecordIsAdded, MenuElementOption.DefaultBehaviour);
            }
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The as-cast yields null for forms that are not a CtApplicationForm, and then the
            // handler does nothing.
            var oForm = UIAPI.Application.Forms.Item(FormUID) as CtApplicationForm<ApplicationFormController>;
            if (oForm != null)
            {
                if (Forms.GeneralData.Ingredient.IngredientCategory.MenuHandlesManager.IsFormIngredientCategory(FormUID))
                {
                    MenuHandlesManager.HandleAddAndNotMove(FormUID, ProcessForceMenuHandles.MoveFirstElementBlockAdd.Uid, itemEvent.MenuUID);
                    MenuHandlesManager.HandleAddAndNotMove(FormUID, ProcessForceMenuHandles.MoveLastElementBlockAdd.Uid, itemEvent.MenuUID);
                }
                // The move handling tests only the menu UID, so it runs for any CtApplicationForm,
                // and the cast below expects that form to be an XtraListForm.
                if (itemEvent.MenuUID == ProcessForceMenuHandles.MoveFirstElementBlockAdd.Uid)
                {
                    var oDataBrowse = ((XtraListForm<ApplicationFormController>)oForm).DataBrowse;
                    // Example: with three records at index 0, move-first returns early; at index 2
                    // it updates the record and moves to index 0.
                    if (oDataBrowse.RecordCount == 1 || oDataBrowse.CurrentIndex == 0)
                        return;

                    // Update runs before the move, while CurrentRecord still refers to the record
                    // being left.
                    oDataBrowse.CurrentRecord.Update();
                    oDataBrowse.MoveFirst();
                    oForm.RefreshEditForm();
                }
                else if (itemEvent.MenuUID == ProcessForceMenuHandles.MoveLastElementBlockAdd.Uid)
                {
                    var oDataBrowse = ((XtraListForm<ApplicationFormController>)oForm).DataBrowse;
                    // Example: with RecordCount 4 the last index is 3, so a CurrentIndex of 3
                    // returns early.
                    if (oDataBrowse.RecordCount == 1 || oDataBrowse.CurrentIndex == oDataBrowse.RecordCount - 1)
                        return;

                    oDataBrowse.CurrentRecord.Update();
                    oDataBrowse.MoveLast();
                    oForm.RefreshEditForm();
                }
            }
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        { MenuHandlesManager.HandleAfterAdd(FormUID, itemEvent); }

        /// <summary>
        /// Update goes through the same HandleAfterAdd call as add.
        /// </summary>
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        { MenuHandlesManager.HandleAfterAdd(FormUID, itemEvent); }
    }
}
