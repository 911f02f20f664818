/*
 * Reacts to activation of forms of type "-392" by storing the form and calling
 * EnableDisableUDFFormItem with false for U_TransType, U_BaseRef and U_BaseJERef; the other
 * overridden events only rethrow what they catch.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The same form type given to the EnableEvent attribute is checked again, so
                // activating any other form type changes nothing.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The form is stored before the three calls below, which receive only an item
                    // name and a flag.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch
            {
                // A bare throw rethrows the caught exception with its original stack trace.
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
