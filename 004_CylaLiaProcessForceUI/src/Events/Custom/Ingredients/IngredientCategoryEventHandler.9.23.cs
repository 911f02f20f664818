/*
 * Handles five after-event callbacks for forms tied to the attribute's identifier, each with an
 * empty body, so none of these events does any work here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so whatever the base class does for these
        /// events is replaced, not extended.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    };
};
