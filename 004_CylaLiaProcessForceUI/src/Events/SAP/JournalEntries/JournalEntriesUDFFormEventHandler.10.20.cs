/*
 * Declares an item-event handler, marked with EnableEvent for "-392", whose five matrix overrides
 * have empty bodies and call no base method.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;
using CylaLia.ProcessForce.Models.SAP.CostTransfers;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Models;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Only the matrix events overridden below are handled here; everything else comes from
    /// ApplicationItemEvent.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// No base call, so nothing runs here before a matrix collapse.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Link presses, after and before, are both left without action.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Matrix load, after and before, likewise does nothing here.
        /// </summary>
        public override void OnMatrixLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
