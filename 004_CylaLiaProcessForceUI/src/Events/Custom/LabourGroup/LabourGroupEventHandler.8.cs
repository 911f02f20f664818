/*
 * Reacts to SAP Business One UI events for the form type "CT_PC_OLGR", which HandleEvent matches
 * exactly. Before that form loads, it is switched to add mode unless it is in view mode. When a
 * menu event changes the form's status, item "4" is clicked if the form is visible and the item is
 * enabled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Localization;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
	[EnableEvent("CT_PC_OLGR")]
	class LabourGroupEventHandler : ApplicationItemEvent
	{
		public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{

			try
			{
				// Stored in the inherited oForm field, so later handlers can reach this form.
				this.oForm = this.SetForm(FormUID);

				if (this.oForm.Mode != BoFormMode.fm_VIEW_MODE)
				{
					this.oForm.Mode = BoFormMode.fm_ADD_MODE;
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			try
			{
				Form oForm = menuEvent.CurrentForm;
				// Both checks run first, so no click is sent to a hidden form or a disabled item.
				if (oForm.Visible && oForm.Items.Item("4").Enabled) oForm.Items.Item("4").Click();
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (System.Exception)
			{

				throw;
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		private Form SetForm(string formUID)
		{
			return ConnectionHolder.Application.Forms.Item(formUID);
		}

	}
}
