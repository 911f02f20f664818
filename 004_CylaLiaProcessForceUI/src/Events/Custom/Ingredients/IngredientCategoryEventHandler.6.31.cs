using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Commands.Handlers.Custom.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the form type "DORBEFEN_IdgCategory". Each override below calls the
    /// base handler first and then builds a new IngredientEventHandlerConfigurator for the same
    /// FormUID. The configuration therefore runs again after every key press, focus change, combo
    /// selection and click.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler: ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The base handler runs before reconfiguring, so the configurator sees the form after
            // the default handling.
            base.OnKeyDownAfter(FormUID, ref itemEvent);
            new IngredientEventHandlerConfigurator(FormUID).Execute();
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusAfter(FormUID, ref itemEvent);
            new IngredientEventHandlerConfigurator(FormUID).Execute();
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
            new IngredientEventHandlerConfigurator(FormUID).Execute();
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
            new IngredientEventHandlerConfigurator(FormUID).Execute();
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
            new IngredientEventHandlerConfigurator(FormUID).Execute();
        }
    }
}
