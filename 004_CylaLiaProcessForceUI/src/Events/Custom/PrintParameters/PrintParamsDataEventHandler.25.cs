/*
 * Handles data events only for forms whose FormTypeEx is "DORBEFEN_PrtParams". Of the shown hooks,
 * only the add-before one does anything: it freezes the form and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;

internal class PrintParamsDataEventHandler : ApplicationDataEvent
{
	public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
	{
		var form = businessObjectInfo.CurrentForm;
		try
		{
			form.Freeze(true);
		}
		catch (Exception ex)
		{
			// If Freeze(true) throws, the error is shown on the status bar before the finally
			// block runs.
			StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
			SetBubbleEvent(false);
		}
		finally
		{
			// This runs whether or not freezing succeeded, so the form is never left frozen.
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

	public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
	{
		// The match is exact and case-sensitive.
		return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
	}
}
