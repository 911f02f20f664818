/*
 * Handles events for forms of type CT_PC_OCCT. Each such form is put into add mode before it
 * loads, and when its status changes while it is visible, item "4" is clicked if it is enabled.
 * HandleEvent limits the handler to that form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.DI.Interface;
using CylaLia.ProcessForce.Controls;
using CylaLia.Applications.Events.SAP.Data;
using CylaLia.Core.UI.Events.EnumHelpers;
using CylaLia.Core.UI.Events.ArgumentsHelpers;
using CylaLia.Core.UI.Events.BaseEvents;
using CylaLia.Core.UI.Attributes;
using System;
using Item = CylaLia.ProcessForce.UI.Classes.ItemSetup.Item;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
	[EnableEvent("CT_PC_OCCT")]
	class CostCategoryEventHandler : ApplicationItemEvent
	{
		public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				oForm = itemEvent.CurrentForm;
				// Setting the mode before load makes the form open ready to add a new record.
				oForm.Mode = BoFormMode.fm_ADD_MODE;
			}
			catch (Exception e)
			{
				// A bare throw passes the exception on with its original stack trace.
				throw;
			}
		}

		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			try
			{
				SAPbouiCOM.Form oForm = menuEvent.CurrentForm;

				if(oForm.Visible)
				{
					// A hidden form, or a disabled item "4", leaves the status change without
					// effect.
					if(oForm.Items.Item("4").Enabled)
						oForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
				}
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				// String.Equals is ordinal and case-sensitive, so "ct_pc_occt" returns false.
				return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
			}
			catch (Exception e)
			{	
			    throw;
			}
		}
	}
}
