/*
 * Declares an item-event handler tied by the EnableEvent attribute to one identifier; its five
 * after-event overrides have empty bodies, so these events change nothing here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// PostSharp's Log aspect adds logging around the methods, so these calls still leave a trace.
    /// </summary>
    [Log]
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Although itemEvent is passed by ref, no override here reassigns it, so callers get it
        /// back unchanged.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {}

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {}

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {}

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {}
        
    }
}
