/*
 * Handles events for the form type "-392". After that form is activated, it takes the current form
 * and passes false to EnableDisableUDFFormItem for the user-defined fields U_TransType, U_BaseRef
 * and U_BaseJERef. The other overridden form events only rethrow exceptions.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormCreationParams;
using CylaLia.ProcessForce.Core.SBOForms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events for other form types leave the form unchanged.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The current form is stored before the three calls below, since they receive
                    // only an item name and a flag.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch
            {
                // A bare throw rethrows the exception with its original stack trace, so callers
                // see where it was raised.
                throw;
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
