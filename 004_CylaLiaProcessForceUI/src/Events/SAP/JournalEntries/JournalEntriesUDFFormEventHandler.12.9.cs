/*
 * Marks a handler for form type "-392" through the EnableEvent attribute and overrides its menu
 * click, picker click and print callbacks with bodies that take no action.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Logging;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the form UID and the event by reference but neither reads nor
        /// changes them.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        /// <summary>
        /// Only the after variant of print is overridden, so the before variant keeps the base
        /// class behaviour.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

       
    }
}
