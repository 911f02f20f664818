/*
 * When the form of type "-392" is activated, this handler stores the current form and calls
 * EnableDisableUDFFormItem with false for three user-defined fields; its other event overrides do
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This check repeats the type given in the EnableEvent attribute; any other form type
            // is left untouched.
            if (itemEvent.FormTypeEx == "-392")
            {
                // The form field is assigned before the three calls that follow it.
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }

        /// <summary>
        /// This override and the ones below are empty, so these events do nothing here.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
