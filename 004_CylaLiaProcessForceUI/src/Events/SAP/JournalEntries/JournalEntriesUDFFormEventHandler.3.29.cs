/*
 * Makes three user-defined fields read-only on the form type "-392" whenever that form is
 * activated, by passing false for each to EnableDisableUDFFormItem. The other overridden form
 * events do nothing.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only form type "-392" goes on to the field changes.
            if (itemEvent.FormTypeEx == "-392")
            {
                // The activated form is stored in the form field before the three calls below.
                form = itemEvent.CurrentForm;

                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }

        /// <summary>
        /// These overrides are deliberately empty, so those events get no extra handling.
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
