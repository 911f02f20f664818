/*
 * Handles after-events for the bound form type. Each of the five overrides (close, resize,
 * key-down, menu highlight, print) forwards unchanged to the base ApplicationItemEvent. itemEvent
 * is passed by reference, so any change the base makes reaches the caller.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.Order.Components;
using CylaLia.ProcessForce.Models.Reportings.Receipt;
using CylaLia.ProcessForce.References;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the Log aspect traces every method
    /// call at Trace level, but not the static constructor.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [Log(ApplyToStaticConstructor = false, LevelThreshold = LogLevel.Trace)]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Adds no behaviour of its own. Code placed after the base call runs once the base close
        /// handling finishes.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Key-down events are not filtered here, so every key press reaches the base handler.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Print handling is left entirely to the base implementation.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
    }
}
