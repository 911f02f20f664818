/*
 * Reacts to activation of forms of type "-392" by storing the active form and calling
 * EnableDisableUDFFormItem with false for the U_TransType, U_BaseRef and U_BaseJERef items. The
 * activate-before, close and data-add overrides are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BillOfOperations;
using CylaLia.ProcessForce.UI.Forms.SAP;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [global::CylaLia.ProcessForce.Diagnostics.extreeme]
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The check matches the type in the EnableEvent attribute, so activating any other
            // form type leaves its items as they are.
            if (itemEvent.FormTypeEx == "-392")
            {
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }

        /// <summary>
        /// These empty overrides take no action when their events fire.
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
