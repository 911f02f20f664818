/*
 * Handles item events for forms of type "-392": each time such a form finishes activating, the
 * user-defined fields U_TransType, U_BaseRef and U_BaseJERef are passed to
 * EnableDisableUDFFormItem with false. The other overridden handlers return without doing
 * anything.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Constants;
using CylaLia.ProcessForce.UI.Forms.ActionManager;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    
    [EnableEvent(FormTypeEx: "-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            // The type is checked again here, although the class attribute names the same form
            // type, so any other form reaching this handler is left unchanged.
            if (itemEvent.FormTypeEx == "-392")
            {
                // form is set from this event's form before the three calls below.
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);

            }
            return;
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

            return;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            

            return;
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            return;
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
            return;
        }

    }
}
