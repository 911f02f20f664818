/*
 * Handles data events for the print-parameters form. HandleEvent claims an event by its form type,
 * and only the add-before hook has a body: it freezes the form, and if freezing throws, it shows
 * an error carrying the exception text and calls SetBubbleEvent(false). The update, delete and
 * add-after hooks take no action, and every outer catch rethrows with a bare throw, which keeps
 * the original stack trace.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freeze(false) in the finally block runs whether or not this call succeeds,
                    // so the form is unfrozen on both paths.
                    form.Freeze(true);
                }
                catch (Exception ex)
                {
                    // The exception message is passed as the single argument for the message keyed
                    // "DORBEFEN_ProcessForceForm_AddError".
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                                                       new object[] { ex.Message });
                    // Only this failure path clears the bubble flag; a successful freeze leaves it
                    // unchanged.
                    base.SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Add-after, update and delete events pass through this handler with no action.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Claims only events whose form type is exactly "DORBEFEN_PrtParams"; this is an ordinal,
        /// case-sensitive comparison, and any other form returns false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            bool isPrintParämetersForm = false;
            try
            {
                isPrintParämetersForm = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";

            }
            catch (Exception)
            {
                throw;
            }
            return isPrintParämetersForm;
        }
    }
}
