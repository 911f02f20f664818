/*
 * Handles item events for form type "-392", the type named in the EnableEvent attribute. After
 * each activation of such a form, it passes the UDF items U_TransType, U_BaseRef and U_BaseJERef
 * to EnableDisableUDFFormItem with false. The other overridden handlers have empty bodies.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        #region Methods
        //Form Event
        #region Activate
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The check repeats the attribute's form type, so an event from any other form type
            // does nothing here.
            if (itemEvent.FormTypeEx == "-392")
            {
                // The activated form is stored in the inherited form field before the three calls
                // below.
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region Close
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
        #region Data - Add
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
        #endregion
    }
}
