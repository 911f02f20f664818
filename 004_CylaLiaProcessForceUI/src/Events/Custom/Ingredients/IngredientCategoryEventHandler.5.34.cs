using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.Custom.Ingredients.Category;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Handler is bound to the "DORBEFEN_IdgCategory" form type through this attribute; changing the
    /// string detaches these overrides from that screen.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty overrides leave each before-event unhandled here, so base behaviour and any later
        /// processing proceed unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
