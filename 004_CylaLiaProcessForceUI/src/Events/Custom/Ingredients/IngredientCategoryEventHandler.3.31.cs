/*
 * Declares an item-event handler tied by attribute to the string key below; its five before-event
 * overrides all have empty bodies, so they do nothing and never call the base implementations.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Each empty override leaves the itemEvent reference untouched, so nothing about the event
        /// is changed here.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        { }
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
