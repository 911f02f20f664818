/*
 * Catches the ingredient category form's before-events (lost focus, combo select, click, double
 * click and matrix link press) through overrides whose bodies are all empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" form, so the overrides below receive that
    /// form's item events.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// The body is empty, so nothing in the by-ref itemEvent is read or changed before a lost
        /// focus.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// This one is empty too, so the itemEvent for a matrix link press passes through
        /// unchanged.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
