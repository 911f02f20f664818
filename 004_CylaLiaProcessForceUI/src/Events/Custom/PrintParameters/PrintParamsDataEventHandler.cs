/*
 * Handles SAP Business One form data events for the print parameters form, identified by its
 * FormTypeEx. Before a record is added, the form is frozen and then released; if that fails, an
 * error is shown on the status bar and the add is stopped.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	internal class PrintParamsDataEventHandler : ApplicationDataEvent
	{
		public PrintParamsDataEventHandler() : base() { }

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				// The matching Freeze(false) is in finally, so the form is unfrozen whether or not
				// freezing throws.
				form.Freeze(true);
			}
			catch (Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new Object[] { e.Message });
				// Setting the bubble flag to false cancels the add, so the record is not saved.
				SetBubbleEvent(false);
			}
			finally { form.Freeze(false); }
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception e) { throw; }
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception e) { throw; }
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception e) { throw; }
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception e) { throw; }
		}

		public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			var result = false;

			try
			{
				// The comparison is case-sensitive, and any other form type gives false.
				result = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
			}
			catch (Exception e) { throw; }

			return result;
		}
	}
}
