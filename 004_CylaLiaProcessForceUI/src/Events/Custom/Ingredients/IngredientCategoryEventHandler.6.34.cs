/*
 * Routes events for the form type named in the attribute to IngredientCategoryForm. Most calls go
 * to the form's shared Instance, while data load looks up the form by its UID in FormsList.
 * Before-delete can stop the event. The other handlers always call the base class and add form
 * calls either before or after it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region FormDataDelete
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // If OnBeforeDelete returns false, the base handler is skipped and BubbleEvent is set
            // to false, which stops the delete.
            if (IngredientCategoryForm.Instance.OnBeforeDelete())
                base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
            else
                ApplicationEvents.BubbleEvent = false;
        }
        #endregion
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The as cast gives null for an entry that is not an IngredientCategoryForm. Preload
            // is then skipped, but the base handler still runs.
            IngredientCategoryForm ingredientCategoryForm = (IngredientCategoryForm.FormsList[FormUID] as IngredientCategoryForm);
            if (ingredientCategoryForm != null)
            {
                ingredientCategoryForm.PreLoadCategoryForm();
            }
            base.OnFormDataLoadBefore(FormUID, ref  itemEvent);
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only these seven picker items are forwarded to the form, but every picker click
            // still reaches the base handler.
            if (itemEvent.ItemUID == "PK_AO" || itemEvent.ItemUID == "PK_AG" || itemEvent.ItemUID == "PK_WH"
                || itemEvent.ItemUID == "PK_LC" || itemEvent.ItemUID == "PK_P" || itemEvent.ItemUID == "PK_O" || itemEvent.ItemUID == "PK_PST")
                IngredientCategoryForm.Instance.OnPickerClickedBefore(itemEvent);
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortBefore(FormUID, ref itemEvent);
            // Runs after the base handler, and only for item 3 when ItemChanged is true.
            if (itemEvent.ItemUID == "3" && itemEvent.ItemChanged == true)
            {
                IngredientCategoryForm.Instance.GridSortBefore(itemEvent);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            // Skips forms that are not in FormsList and presses whose action failed. The tab type
            // then decides which field load runs.
            if (!IngredientCategoryForm.FormsList.Contains(FormUID)) return;
            if (itemEvent.ActionSuccess == false)
                return;

            if ((FormTypes.Tab.OfType(itemEvent)) == (FormTypes.Tab.MappingFields))
                IngredientCategoryForm.Instance.OnMappingFieldsLoad();

            if ((FormTypes.Tab.OfType(itemEvent)) == (FormTypes.Tab.SelectableFields))
                IngredientCategoryForm.Instance.OnSelectableFieldsLoad();
        }
    }
}
