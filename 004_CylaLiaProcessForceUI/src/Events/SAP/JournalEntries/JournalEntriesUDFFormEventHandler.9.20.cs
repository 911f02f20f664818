/*
 * Handles item events for the form type named in its attribute, overriding the key-down,
 * lost-focus and matrix-collapse callbacks with empty bodies that do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.ORM;
using CylaLia.ProcessForce.Forms.SAPForms.JournalEntries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute's string ties this handler to the item events of one form type.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the other overrides, this leaves the ref itemEvent unchanged.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
