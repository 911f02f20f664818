/*
 * Registers an item-event handler through the EnableEvent attribute, overriding five after-event
 * callbacks (key down, focus gained and lost, combo select, click) with empty bodies.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Arguments;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The class keeps no fields, so each callback sees only its form ID and event argument.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {

        /// <summary>
        /// Every override here skips the base method, so any base handling of these events is
        /// replaced by nothing.
        /// </summary>
        [ExtremeDebug]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeDebug]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeDebug]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeDebug]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremeDebug]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
