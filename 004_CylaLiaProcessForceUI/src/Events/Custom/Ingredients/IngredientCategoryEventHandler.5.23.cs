/*
 * Binds a handler to the event identifier in EnableEvent and overrides five before-event hooks
 * (key-down, menu highlight, print, print data, report editing) with empty bodies, so none of them
 * calls the base implementation and each leaves itemEvent unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The PostSharp Log aspect below targets this type by its full name, so calls to its methods
    /// are logged.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [Log(AttributeExclude = false, IsEnabled = true, AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientCategoryEventHandler")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {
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
