/*
 * Hooks item events through the base ApplicationItemEvent class for the target named in the
 * EnableEvent attribute, overriding five form callbacks (data update and deactivate before and
 * after, key down after) with empty bodies, so none of them acts on the form.
 */
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region HANDLING FORM EVENTS

        /// <summary>
        /// Although itemEvent is passed by ref, these empty bodies leave it unchanged.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        public override void OnFormDataUpdateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        public override void OnFormDeactivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }


        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }


        #endregion
    }
}
