/*
 * Subclasses ApplicationItemEvent to handle form data events for the form selected by the
 * attribute. All five overrides have empty bodies, so add, delete and load events reaching this
 * class run no code here.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core;

using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms.SAPExtensions;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        
        /// <summary>
        /// Delete and load have both before and after hooks overridden, but add has only the before
        /// hook.
        /// </summary>
        public override void OnFormDataAddBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
