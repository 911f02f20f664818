/*
 * Reacts to SAP Business One events on CT_PC_OLGR forms: a loading form is put into add mode, and
 * item 4 is clicked when the form's status changes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {
		  
		  public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
		  {
				oForm = SetForm(FormUID);
				// View mode is kept; every other mode is forced to add mode.
				if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
					 oForm.Mode = BoFormMode.fm_ADD_MODE;
		  }
		  public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		  {
				Form oForm = menuEvent.CurrentForm;
				if (oForm.Visible && oForm.Items.Item("4").Enabled)
					 oForm.Items.Item("4").Click();
		  }
		  public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		  {
		  }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive match on the extended form type.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }

        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
