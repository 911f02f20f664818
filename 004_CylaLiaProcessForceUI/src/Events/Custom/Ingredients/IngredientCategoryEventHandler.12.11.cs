/*
 * Handles item events for one form type by overriding five after-event hooks of
 * ApplicationItemEvent. Each override passes the event to its base hook first, then returns when
 * BeforeAction is true. The choose-from-list hook also returns when ActionSuccess is false.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models.Common;
using CylaLia.ProcessForce.Reporting.Analytics.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms do not
    /// reach it, so the string must match the registered form type exactly.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnPrintDataAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so the base hook may replace it; the BeforeAction check
            // below reads whatever value the base left.
            base.OnPrintDataAfter(FormUID, ref itemEvent);

            if (itemEvent.BeforeAction)
                return;
        }

        public override void OnEditReportAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);

            if (itemEvent.BeforeAction)
                return;
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
            // This test comes before the phase test, so a failed choose-from-list action returns
            // at once, whatever BeforeAction holds.
            if (itemEvent.ActionSuccess == false)
                return;

            if (itemEvent.BeforeAction)
                return;
        }

        public override void OnRightClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
            if (itemEvent.BeforeAction)
                return;
        }

        public override void OnMenuClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
            if (itemEvent.BeforeAction)
                return;
        }
    }
}
