/*
 * Reacts to activation of forms of type "-392". After such a form activates, the handler keeps
 * that form and passes U_TransType, U_BaseRef and U_BaseJERef, each with false, to
 * EnableDisableUDFFormItem. The other overridden events have empty bodies, so they do nothing
 * beyond what the Log attribute adds.
 */
using CylaLia.Core.UI.SBO;
using CylaLia.Core.UI.SBO.Factories;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Exceptions;
using CylaLia.ProcessForce.API.UI.SBO;
using CylaLia.ProcessForce.Repository;
using CylaLia.ProcessForce.Helpers;
using PostSharp.Patterns.Diagnostics;
using Application = CylaLia.ProcessForce.API.ProcessForceProcessCompany;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only forms whose FormTypeEx equals "-392" are changed, and any other form type
            // reaching this override is left untouched.
            if (itemEvent.FormTypeEx == "-392")
            {
                // this.form is replaced on each matching activation, so it holds the form that
                // raised the latest such event.
                this.form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }


        [Log]
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
