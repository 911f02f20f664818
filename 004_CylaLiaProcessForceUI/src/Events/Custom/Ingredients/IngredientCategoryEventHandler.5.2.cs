/*
 * Hooks the ingredient category form into the application's item-event dispatch for five
 * before-events (key down, menu highlight, print, print data and edit report). Each event is
 * traced with PostSharp logging, and its behaviour is left to the base class.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.ApplicationEvents;
using CylaLia.ProcessForce.Database.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; every override below only forwards
    /// to the base handling, so the class exists to attach tracing to these five events.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect wraps the method body with diagnostic logging, so the call is
        /// traced without changing what it does.
        /// </summary>
        [Log(AttributePriority = 0)]
        public override void OnFormKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // itemEvent is forwarded by ref, so any change the base handler makes to it reaches
            // the caller that raised the event.
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        [Log(AttributePriority = 0)]
        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }

        [Log(AttributePriority = 0)]
        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        [Log(AttributePriority = 0)]
        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Report editing likewise adds nothing beyond the trace and goes ahead exactly as the base
        /// class decides.
        /// </summary>
        [Log(AttributePriority = 0)]
        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }
    }
}
