/*
 * Responds to SAP Business One form data events for the print parameters screen. HandleEvent
 * decides which forms reach the handlers, and only the before-add handler does any work: it
 * freezes the form and cancels the add if that fails.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Global;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.Core.SAP;
using CylaLia.Core.UserInterface;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsDataEventHandler : ApplicationDataEvent
	{
        public PrintParamsDataEventHandler()
        {
			
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
			}
			catch (Exception ex)
			{
				// On an exception, the message key and text are shown, and the bubble flag is
				// cleared so the add does not go ahead.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				base.SetBubbleEvent(false);
			}
			finally
			{
				// Unfreezing in finally means the form is released even when freezing or the error
				// path throws.
				form.Freeze(false);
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
        /// <summary>
        /// Only the screen whose FormTypeEx is "DORBEFEN_PrtParams" is handled; other forms pass
        /// through untouched.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // C# string equality is ordinal and case-sensitive, so a FormTypeEx that differs only
            // in case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
	}
}
