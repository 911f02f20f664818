/*
 * Handles data events for forms of type "CT_PC_OLGR": HandleEvent accepts only that form type, and
 * after a successful add, with the bubble event set, OnFormDataAddAfter clicks the form's item
 * "4".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
	
	[EnableEvent("CT_PC_OLGR")]
	internal class LabourGroupDataEventHandler : ApplicationDataEvent
	{
		[LogAspect]
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR" && businessObjectInfo.ActionSuccess)
			{
				// Skips the click when the bubble event is false.
				if (this.GetBubbleEvent())
				{
					businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
				}
			}
		}

		[LogAspect]
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			bool flag = businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
			return flag;
		}
	}
}
