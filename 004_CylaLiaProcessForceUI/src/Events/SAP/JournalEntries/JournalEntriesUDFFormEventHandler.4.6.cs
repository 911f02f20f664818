/*
 * On each activation of the form of type "-392", stores that form and passes each of three
 * user-defined field names with false to EnableDisableUDFFormItem. The remaining form-event
 * overrides have empty bodies.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Global;
using SAPbouiCOM;
using CylaLia.ProcessForce.Native;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler: ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only form type "-392" is acted on; any other form type leaves this method with
            // nothing done.
            if (itemEvent.FormTypeEx == "-392")
            {
                this.form = itemEvent.CurrentForm;
                this.EnableDisableUDFFormItem("U_TransType", false);
                this.EnableDisableUDFFormItem("U_BaseRef", false);
                this.EnableDisableUDFFormItem("U_BaseJERef", false);
               
            }
        }
        /// <summary>
        /// Left empty, so before-activate, close and data-add events get no extra handling here.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
             
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {}
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {}
    }
}
