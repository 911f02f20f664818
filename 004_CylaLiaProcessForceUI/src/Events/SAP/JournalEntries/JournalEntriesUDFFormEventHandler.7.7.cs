/*
 * Handles the form type given as "-392" in EnableEvent by overriding five ApplicationItemEvent
 * hooks for resize, unload and got-focus, each with an empty body.
 */
using CylaLia.Core.ProcessForceTemplates;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Items.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any behaviour in the base hooks does not run for
        /// this form type.
        /// </summary>
        [Extreme]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

        [Extreme]
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Extreme]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Extreme]
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        [Extreme]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

    }
}
