/*
 * Reacts to SAP Business One events on "CT_PC_OLGR" forms. When a form loads, it is put into add
 * mode unless it is in view mode. After a status change, item "4" is clicked if the form is
 * visible and that item is enabled.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.LabourGroup.API;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using Database = CylaLia.ProcessForce.API.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
	[EnableEvent("CT_PC_OLGR")]

	internal class LabourGroupEventHandler : ApplicationItemEvent
	{
		public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// Looks up the form by its UID and stores it in the inherited oForm member, whose mode
			// is then checked.
			oForm = SetForm(FormUID);
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                oForm.Mode = BoFormMode.fm_ADD_MODE;
        }

		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			var oForm = menuEvent.CurrentForm;
			// The click only fires when the form is visible and item "4" is enabled.
			if (oForm.Visible && oForm.Items.Item("4").Enabled)
				oForm.Items.Item("4").Click();
		}

		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// The comparison uses string.Equals, so the form type must match exactly, including
			// case.
			return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
		}

		private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
