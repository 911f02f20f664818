/*
 * Receives after-the-fact form lifecycle callbacks; except on load, each one is handed unchanged
 * to the base ApplicationItemEvent handling.
 */
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.CustomForm;
using CylaLia.ProcessForce.Native.ARM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// AttributeExclude keeps any PostSharp Log aspect multicast onto this class from applying, so
    /// these callbacks are not logged.
    /// </summary>
    [Log(AttributeExclude=true)]
    class PrintParamsEventHandler:CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// No base call here, so the base after-load handling does not run for this handler.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }


        /// <summary>
        /// Forwards FormUID and the same itemEvent reference to the base, as the three overrides
        /// below do.
        /// </summary>
        public override void OnFormUnLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            base.OnFormDeactivateAfter(FormUID, ref itemEvent);

        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormCloseAfter(FormUID, ref itemEvent);
            
        }
    }
}
