using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Application = CylaLia.Core.UI.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to the form type "DORBEFEN_IdgCategory"; each override below
    /// only calls the base handler, so these events get the standard handling with no extra checks.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override keeps the base call and passes itemEvent by ref, so any change the base
        /// makes to the event reaches the caller; dropping the call would skip the standard
        /// handling.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }
    }
}
