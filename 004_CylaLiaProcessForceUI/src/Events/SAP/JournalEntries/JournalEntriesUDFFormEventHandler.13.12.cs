/*
 * Registers an item-event handler, through the EnableEvent attribute, whose print, print-data and
 * right-click overrides each only forward to the ApplicationItemEvent base, so these events behave
 * as the base class defines.
 */
using CylaLia.ProcessForce.API.Exceptions;
using System.ComponentModel.Design;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MethodBoundItemsFactory;
using CylaLia.Core.UI.MethodBoundItemsFactory.MethodBoundItemsProducers;
using CylaLia.ProcessForce.Reporting;
using CylaLia.ProcessForce.UI.Methods.MBIF;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so any change the base method makes to it reaches the caller
        /// unchanged.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Any new logic added here runs beside the base call. The order relative to that call
        /// decides whether it sees the base's changes.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
