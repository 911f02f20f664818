/*
 * Handles item events for the form type "DORBEFEN_IdgCategory". Its grid-sort-after and
 * every-event callbacks are empty, so matching events pass through with no action.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only events whose extended form type equals the same string given to EnableEvent are
        /// handled; any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
