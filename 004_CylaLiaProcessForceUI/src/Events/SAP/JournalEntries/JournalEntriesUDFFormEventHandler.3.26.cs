/*
 * Stores the current form and passes three item identifiers, each with false, to
 * EnableDisableUDFFormItem when the form type registered as "-392" is activated. The close,
 * data-add and before-activate overrides do nothing.
 */
using CylaLia.Core.Services;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.ModulesCore;
using PostSharp.Patterns.Common;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The attribute already registers "-392". This check keeps the calls from running
                // if another form type reaches this handler.
                if (itemEvent.FormTypeEx == "-392")
                {
                    // Assigned first, so form refers to the form just activated rather than one
                    // from an earlier event.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType", false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace, so the caller sees the failure
                // unchanged.
                throw;
            }
        }


        /// <summary>
        /// Left empty because all the work is done after activation.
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
