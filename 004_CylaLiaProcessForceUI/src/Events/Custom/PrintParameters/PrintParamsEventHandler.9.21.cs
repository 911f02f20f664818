/*
 * Hooks the after-phase of five form lifecycle events (load, unload, activate, deactivate, close),
 * and each handler only forwards its FormUID and ref itemEvent to the base ApplicationItemEvent so
 * the default handling runs unchanged.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.ViewManagement;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Logger;
using CylaLia.ProcessForce.DTO.Queries.Configuration;
using CylaLia.ProcessForce.Models.Configuration.PrintParamsConfiguration;
using CylaLia.ProcessForce.Repositories.CommonRepository.PortalSubscription;
using CylaLia.ProcessForce.Repositories.Configuration;
using CylaLia.ProcessForce.Services.CommonServices.PortalSubscription;
using CylaLia.ProcessForce.Services.Configuration;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.UICreator;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Each override exists so the PostSharp Log aspect can wrap it; removing one drops only that
    /// logging, since the base handler runs either way.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect records entry to and exit from the method it decorates, and the
        /// same attribute sits on every override here.
        /// </summary>
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base handler makes to it reaches the
            // caller.
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Close has its own handler apart from unload, and both simply defer to the base.
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }
    }
}
