using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Utility;
using CylaLia.ProcessForce.UI.Screens;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the screen registered under "DORBEFEN_IdgCategory"; the bodies stay
    /// empty, so the only effect of each override is the PostSharp call log.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// [Log] makes PostSharp write entry and exit of this empty after-event handler.
        /// </summary>
        [Log]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
