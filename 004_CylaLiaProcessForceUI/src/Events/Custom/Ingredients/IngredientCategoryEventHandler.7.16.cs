/*
 * Clears the data sources of the ingredient category form before delete, load, picker and
 * grid-sort events, and refreshes a workstation filter after the form's IDG_1 item is pressed.
 * Each handler first resolves the event's form through ActiveFormHelper and acts only when that
 * form exists and its TypeEx matches the ingredient category form type. The four before-handlers
 * share one pattern: clear the form through IngredientCategoryForm, then hand the event to the
 * base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Master.Admin;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var pForm = ActiveFormHelper.GetPForm(itemEvent);
            // A null form or a form of any other type skips the clearing, but the base handler
            // below still runs.
            if (pForm != null && pForm.TypeEx == Resources.CustomAddOnResource.IngredientCategoryForm)
            {
                // This switch with a single true case works as an if: clearing runs only when
                // ActionSuccess is false, and otherwise nothing happens here.
                switch (itemEvent.ActionSuccess == false)
                {
                    case true:
                        IngredientCategoryForm.ClearSBODataSources(pForm);
                        break;
                }
            }
            // Called whether or not the form matched, so the base class's default handling of the
            // delete always continues.
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var pForm = ActiveFormHelper.GetPForm(itemEvent);
            if (pForm != null && pForm.TypeEx == Resources.CustomAddOnResource.IngredientCategoryForm)
            {
                switch (itemEvent.ActionSuccess == false)
                {
                    case true:
                        IngredientCategoryForm.ClearSBODataSources(pForm);
                        break;
                }
            }
            base.OnFormDataLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var pForm = ActiveFormHelper.GetPForm(itemEvent);
            if (pForm != null && pForm.TypeEx == Resources.CustomAddOnResource.IngredientCategoryForm)
            {
                switch (itemEvent.ActionSuccess == false)
                {
                    case true:
                        IngredientCategoryForm.ClearSBODataSources(pForm);
                        break;
                }
            }
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var pForm = ActiveFormHelper.GetPForm(itemEvent);
            if (pForm != null && pForm.TypeEx == Resources.CustomAddOnResource.IngredientCategoryForm)
            {
                switch (itemEvent.ActionSuccess == false)
                {
                    case true:
                        IngredientCategoryForm.ClearSBODataSources(pForm);
                        break;
                }
            }
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var pForm = ActiveFormHelper.GetPForm(itemEvent);
            if (pForm != null && pForm.TypeEx == Resources.CustomAddOnResource.IngredientCategoryForm)
            {
                // Here the test is reversed: the filter update runs only when the press reports
                // ActionSuccess as true.
                switch (itemEvent.ActionSuccess == true)
                {
                    case true:
                        {
                            // Only a press of IDG_1 while the form is in add or update mode
                            // qualifies; other items and modes fall through.
                            if ((itemEvent.EventType == BoEventTypes.et_ITEM_PRESSED) &&
                            (((BoFormMode)itemEvent.FormMode == BoFormMode.fm_ADD_MODE) || ((BoFormMode)itemEvent.FormMode == BoFormMode.fm_UPDATE_MODE)) &&
                            itemEvent.ItemUID == "IDG_1")
                            {
                                // A Row of -1 is turned into 1, so the filter update always
                                // receives a row of at least 1.
                                if (itemEvent.Row == -1)
                                    itemEvent.Row = 1;
                                // The form stays frozen during the update, and the finally block
                                // unfreezes it even if UpdateWorkstationFilter throws.
                                pForm.GetForm().Freeze(true);

                                try
                                {
                                    IngredientCategoryForm.UpdateWorkstationFilter(itemEvent.Row, pForm.GetForm());
                                }
                                finally
                                {
                                    pForm.GetForm().Freeze(false);
                                }
                            }
                        }
                        break;
                }
                base.OnItemPressedAfter(FormUID, ref itemEvent);
            }
        }


    }
}
