/*
 * Handles SAP Business One data events for forms whose FormTypeEx is "DORBEFEN_PrtParams", as
 * selected by HandleEvent. Only the before-add event does work: it freezes the form and then
 * unfreezes it, and any exception is shown in the status bar and clears the bubble flag. The
 * after-add, update and delete-before handlers are empty.
 */
using System;
using CylaLia.ProcessForce.Constants;
using SAPbouiCOM;
using CylaLia.ProcessForce.Attributes.Session;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Declared outside the try so the finally block can reach it.
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;

                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The message key is passed with the exception text as its argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // Clears the bubble flag for this before-add event after a failure.
                SetBubbleEvent(false);
            }
            finally
            {
                // Stays null if reading CurrentForm threw, so there is no freeze to undo.
                if (form != null)
                    form.Freeze(false);
            }
        }
        /// <summary>
        /// Events that reach this handler and the ones below are accepted with no action.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from forms whose FormTypeEx is exactly "DORBEFEN_PrtParams" reach the
            // overrides below; every other form is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
