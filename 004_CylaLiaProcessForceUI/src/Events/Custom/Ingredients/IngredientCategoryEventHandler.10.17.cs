/*
 * Handles item events after printing, report editing, choose-from-list selection, right-clicking
 * and menu clicks, by deferring each one to the inherited ApplicationItemEvent behaviour.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventsArgs;
using CylaLia.Core.UI.Factories;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.UI.Forms.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override here passes the same form id and event through to the base class, so it
        /// behaves exactly as the inherited handler does.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by reference, so any change the base makes to it reaches the
            // caller.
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

        /// <summary>
        /// Same pass-through pattern as the handlers above.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
    }
}
