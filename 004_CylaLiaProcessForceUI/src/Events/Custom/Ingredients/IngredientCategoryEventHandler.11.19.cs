/*
 * Reacts to item events on the ingredient category form. After print-data, edit-report and
 * choose-from-list events it sets the form's multiple-item choose controller to enabled.
 * Right-click and menu-click events are passed to a new IngredientsCNO instance. No state is kept
 * between events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.FormControllers.Ingredients;
using CylaLia.ProcessForce.UI.CommandFramework.CommandFactories.Ingredients;
using CylaLia.ProcessForce.UI.FormControllers.ChooseFromLists.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Subscribes this handler only to the form type "DORBEFEN_IdgCategory"; events from other forms
    /// never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A fresh controller is built from FormUID on each call, so it works only on the form
            // that raised the event.
            new MultipleItemChooseFormController(FormUID).SetEnableStatus(true);
        }
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new MultipleItemChooseFormController(FormUID).SetEnableStatus(true);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new MultipleItemChooseFormController(FormUID).SetEnableStatus(true);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is forwarded by ref, so any change IngredientsCNO makes to it is seen by
            // this handler's caller.
            new IngredientsCNO().OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new IngredientsCNO().OnMenuClickAfter(FormUID, ref itemEvent);
        }
    }
}
