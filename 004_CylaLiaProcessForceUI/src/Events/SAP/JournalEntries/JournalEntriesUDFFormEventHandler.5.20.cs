/*
 * Handles item events for the form named in the EnableEvent attribute. Each override passes the
 * event to the base handler. Only form deactivation adds work: it closes any Crystal report held
 * by the shared session.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BusinessLogic.JournalEntries;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.UI.MenuItems;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]//journal enrty form
    [Log]
    class JournalEntriesUDFFormEventHandler:ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The base handler runs first, and the report is closed after it returns.
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
            // The null check skips the call when the session holds no report. Otherwise
            // CloseReport runs each time this form loses focus.
            if(!(Session.Instance.CrystalReport is null))
                Session.Instance.CrystalReport.CloseReport();
        }
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
            
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }
    }
}
