/*
 * Handles item events for the form type named in EnableEvent by overriding five resize, unload and
 * focus callbacks with empty bodies, so each call does no work beyond the PostSharp logging
 * aspect.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Events.SAP.JournalEntries;
using Microsoft.CSharp.RuntimeBinder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// With no access modifier, the class is internal to its assembly.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Although itemEvent is passed by ref, these empty bodies never change it.
        /// </summary>
        [Log(AttributePriority = 2)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributePriority = 2)]
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributePriority = 2)]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributePriority = 2)]
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only the After variant of got-focus is overridden here.
        /// </summary>
        [Log(AttributePriority = 2)]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
