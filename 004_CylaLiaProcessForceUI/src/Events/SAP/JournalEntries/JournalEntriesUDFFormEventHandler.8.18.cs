/*
 * Overrides the resize, unload and got-focus callbacks inherited from ApplicationItemEvent with
 * empty bodies, so none of these events runs base-class code here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Both resize phases, before and after, are overridden as no-ops.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Both unload phases are empty too, so closing the form does no cleanup here.
        /// </summary>
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
