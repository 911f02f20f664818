/*
 * Subclasses ApplicationItemEvent and overrides five before-event hooks, for key-down, menu
 * highlight, print, print data and report editing, each with an empty body, so none of them runs
 * any logic of its own here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent arrives by reference, so code added here could change it, but the empty body
        /// leaves it as passed.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
