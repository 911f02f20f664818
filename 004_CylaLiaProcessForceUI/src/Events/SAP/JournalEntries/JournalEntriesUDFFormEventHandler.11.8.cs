/*
 * Declares an item-event handler enabled through the attribute's "-392" identifier; it overrides
 * five matrix hooks for collapse, link and load, and every body is empty, so none of them acts on
 * a call.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Result;
using CylaLia.ProcessForce.UDF;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Link presses and loads get both before and after overrides, but collapse gets only the
        /// before one; none reads FormUID or changes itemEvent, even though it is passed by
        /// reference.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {


        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
      
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }      
    }
}
