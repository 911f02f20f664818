/*
 * Catches five after-event callbacks of an item event handler (print data, edit report, choose
 * from list, right click, menu click) and passes each one unchanged to the base class. The only
 * added behavior is the PostSharp Log aspect on every override, which logs each call around the
 * base handling. The class is tagged with EnableEvent and a fixed event key.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events.Args;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        [Log]
        public override void OnPrintDataAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref, so any change the base makes reaches the caller.
            // Removing this call would drop the base handling for this event.
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnEditReportAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }


        [Log]
        public override void OnRightClickAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMenuClickAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }

    }
}
