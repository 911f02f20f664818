/*
 * Handles data events for forms whose type HandleEvent accepts. Only the before-add hook has a
 * body: it freezes the form, then unfreezes it in a finally block. On an exception it shows a
 * status-bar error with the exception message and sets the bubble flag to false. The other
 * overridden hooks are empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Application;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PrintParamsDataEventHandler() : base() { }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Read before the try so the finally block can still reach the form.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

            }
            catch (Exception ex)
            {
                // The key picks the status-bar message, and ex.Message supplies the detail.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Runs after success or failure, so the form is unfrozen on both paths.
                form.Freeze(false);
            }

        }

        /// <summary>
        /// The body is empty, as are the update and before-delete hooks.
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
        /// Only events whose FormTypeEx is exactly "DORBEFEN_PrtParams" reach this handler; the
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
            return result;
        }
    }
}
