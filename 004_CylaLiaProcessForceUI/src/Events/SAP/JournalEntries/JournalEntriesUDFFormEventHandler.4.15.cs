/*
 * On activation of a form whose extended type is "-392", the handler stores that form and calls
 * EnableDisableUDFFormItem with false for U_TransType, U_BaseRef and U_BaseJERef; its other
 * overrides are empty.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.FormTypeEx)
            {
                case "-392":
                    // The form field is set before the three calls, which receive only an item
                    // name and a flag.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                    break;
                // Any other form type falls through here with no action.
                default:
                    break;
            }
        }

        /// <summary>
        /// Left empty, so this event and the ones below do nothing here.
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
