/*
 * Handles form-activate events for form type -392 by storing the activated form in the inherited
 * form field and then calling EnableDisableUDFFormItem with false for three UDF items. The
 * before-activate, close and data-add overrides do nothing.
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
            // The form type is checked again even though the attribute already names -392, so any
            // other form type reaching this override is ignored.
            if (itemEvent.FormTypeEx == "-392")
            {
                // The form field is set before the helper calls because those calls pass only item
                // names, not a form.
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }

        /// <summary>
        /// These overrides are empty, so before-activate, close and data-add events get no handling
        /// here.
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
