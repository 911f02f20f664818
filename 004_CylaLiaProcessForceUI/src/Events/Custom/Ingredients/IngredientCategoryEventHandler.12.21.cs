/*
 * Defines an item-event handler for the form named in its attribute. Its five after-event
 * overrides have empty bodies and do not call the base versions.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Extensions;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.UI.Forms.Controllers.QualityController;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    [ExtremeLogger]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the event by ref, but none reads or changes it, so the event goes on
        /// unchanged.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

      
    }
}
