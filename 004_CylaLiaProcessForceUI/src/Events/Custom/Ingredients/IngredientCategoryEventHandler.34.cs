/*
 * Handles item events for one form on top of ApplicationItemEvent. The constructor sets inherited
 * state before any event arrives, and each override passes its event straight to the base class,
 * so behaviour matches the base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler() : base()
        {
            // Sets the inherited resizing flag once, at construction.
            isInitResizing = true;
            // Starts empty, so no control names are listed for validation until something adds
            // them.
            validatingControls = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Each override passes itemEvent by reference, so any change the base makes to it reaches
        /// the caller.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) 
        {
            base.OnDragBefore(FormUID, ref itemEvent);
        }   
        public override void OnDragAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) 
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }   
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) 
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) 
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) 
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }
    }
}
