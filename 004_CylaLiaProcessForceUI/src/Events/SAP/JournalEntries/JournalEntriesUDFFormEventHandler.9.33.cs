/*
 * Handles key-down, lost-focus and matrix-collapse item events for a form bound by the EnableEvent
 * attribute; each override forwards the same form ID and event to its base implementation, so all
 * behaviour comes from ApplicationItemEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.FormControllers.BaseForms;
using CylaLia.ProcessForce.API.Globals;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by reference, so any change the base method makes to it reaches the
        /// caller.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Unlike the other events, matrix collapse overrides only its After callback.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }
    } 
}
