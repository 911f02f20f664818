/*
 * Handles the after-phase form events (load, unload, activate, deactivate, close) by overriding
 * ApplicationItemEvent hooks with empty bodies. Because none of them calls base, any inherited
 * handling for these events is skipped and each event only produces a PostSharp log entry.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.Events;
using CylaLia.ProcessForce.Models.Database;
using CylaLia.ProcessForce.Models.Database.Helpers;
using CylaLia.ProcessForce.UI.Menu;
using SAPbouiCOM;
using System.Windows;
using CylaLia.Core.Helpers;
using CylaLia.Core.Caches;
using CylaLia.ProcessForce.Models.Database.Helpers.Caches;
using CylaLia.ProcessForce.Models.Database.Helpers.Caches.Service;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect records when each hook is entered and left, which is the only
        /// visible effect of these handlers.
        /// </summary>
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        [Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

        [Log]

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }


        /// <summary>
        /// Like the other hooks, close neither reads nor changes itemEvent, so passing it by ref
        /// has no effect here.
        /// </summary>
        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

    }
}
