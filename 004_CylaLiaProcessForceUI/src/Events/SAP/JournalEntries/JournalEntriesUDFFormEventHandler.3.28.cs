/*
 * When a form of type -392 is activated, this handler stores that form and passes false for three
 * user fields: U_TransType, U_BaseRef and U_BaseJERef.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the event's extended form type is -392, the value also given to the
            // EnableEvent attribute.
            if (itemEvent.FormTypeEx == "-392")
            {
                // Set form first, because the helper calls below take no form argument.
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }
        /// <summary>
        /// The remaining overrides have empty bodies, so these events do nothing here.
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
