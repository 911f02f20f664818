/*
 * Reacts to SAP Business One data events for the print-parameters form. HandleEvent decides which
 * events this handler claims, and the Before/After hooks then run for them. Before a record is
 * added, the form is frozen and then unfrozen again. If that step throws, the user sees an error
 * and the add is cancelled. The update, delete and after-add hooks do nothing.
 */
using global::System;
using global::CylaLia.Core.UI.Events;
using global::CylaLia.Core.UI.Tools;
using global::SAPbouiCOM;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;
using global::NLog.Targets;
using global::PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form uiForm = businessObjectInfo.CurrentForm;
            try
            {
                uiForm.Freeze(true);
                
            }
            catch (Exception ex)
            {
                // The localized message key is filled with the exception text as its only
                // argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[]
                            {
                                ex.Message
                            });
                // Setting the bubble event to false tells SAP Business One to cancel the pending
                // add.
                SetBubbleEvent(false);

            }
            finally
            {
                // Runs whether or not Freeze threw, so the form is never left frozen.
                uiForm.Freeze(false);

            }
        }

        /// <summary>
        /// The after-add, update and delete-before hooks take no action for this form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Claims only events whose form type is "DORBEFEN_PrtParams"; data events from every other
        /// form are left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
