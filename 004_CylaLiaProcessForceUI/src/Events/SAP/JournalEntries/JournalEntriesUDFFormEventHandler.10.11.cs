/*
 * Reacts to item events on one form: after each key press it has the journal entries service add
 * its controls to the form, while every other handler only sets BubbleEvent to true.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
   /// <summary>
   /// The attribute ties this handler to the form type named by its string.
   /// </summary>
   [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler: ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
            // Runs on every key press, so AddControls is called again each time.
            JournalEntriesUDFService.Instance.AddControls(FormUID);
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }
    }
}
