/*
 * Reacts to SAP Business One form data events for a single form type: HandleEvent selects the
 * forms this handler serves, and only the before-add event does any work, freezing the form and
 * reporting any failure on the status bar.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler()
        { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
            }
            catch (Exception ex)
            {
                // Shows the message stored under this key, with the exception text passed in as
                // its argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs even when Freeze(true) throws, so the form is not left frozen after an
                // error.
                oForm.Freeze(false);
            }
        }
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so only forms whose FormTypeEx is
            // "DORBEFEN_PrtParams" are handled.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams");
        }
    }
}
