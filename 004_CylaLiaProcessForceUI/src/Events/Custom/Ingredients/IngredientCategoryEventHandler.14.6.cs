/*
 * Handles item events only for forms of type "DORBEFEN_IdgCategory". After a grid sort, the matrix
 * data is sorted by the clicked column and the matrix cell values are set again, in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            FormHelper.UsdoFormManager.FormEventHandler.SortMatrixData(FormUID, itemEvent.ColUID);
            FormHelper.UsdoFormManager.SetMatrixValueCell(FormUID);
        }

        public override void OnEveryEvent(string FormUID,
            ref PItemEvent itemEvent)
        {
            base.OnEveryEvent(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive match; every other form type returns false.
            if (itemEvent.FormTypeEx == "DORBEFEN_IdgCategory")
                return true;
            return false;
        }
    }
}
