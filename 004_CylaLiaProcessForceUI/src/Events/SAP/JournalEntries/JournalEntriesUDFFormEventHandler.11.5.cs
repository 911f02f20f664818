/*
 * Handles matrix collapse, link and load item events for the event key set in the class attribute,
 * with every override returning without acting.
 */
#region Using Directives

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;

using PostSharp.Patterns.Diagnostics;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The empty body leaves itemEvent unchanged and does not call the base implementation.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        /// <summary>
        /// Link handling does nothing before or after the press.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        /// <summary>
        /// Both load hooks do nothing, before and after.
        /// </summary>
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }
    }
}
