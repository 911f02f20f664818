/*
 * Ingredient-category form events after printing, report editing, choose-from-list, right-click
 * and menu click go through overrides that pass the form id and the event straight to
 * ApplicationItemEvent, so the handling matches the base class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Because itemEvent is passed by ref, any change the base makes to it reaches this
            // method's caller.
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Menu clicks get the base handling unchanged, like the other four events.
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
    }
}
