/*
 * On each activation of the form with type "-392", records that form and calls
 * EnableDisableUDFFormItem with false for three user-defined fields; the other overridden form
 * events do nothing here.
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
            // Repeats the attribute's form type, so only form type "-392" is acted on.
            if (itemEvent.FormTypeEx == "-392")
            {
                // Assigned before the calls below so that form refers to the activated form.
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }
        /// <summary>
        /// The before-activate, close and data-add overrides are empty and take no action.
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
