/*
 * Reacts to SAP Business One UI events for forms of type CT_PC_OLGR: it forces new forms into add
 * mode unless they open in view mode, and clicks item 4 when the form status changes. HandleEvent
 * limits handling to this form type.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{    
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {        
        #region events        
        public override void OnFormLoadBefore(string FormUID,ref PItemEvent itemEvent)
        {
            try
            {
                oForm = SetForm(FormUID);
                // View mode is kept, and any other mode becomes add mode before the form loads.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
                }
            }
            catch { throw; }
        }
               
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                // The click happens only when the form is visible and item 4 is enabled.
                if (form.Visible && form.Items.Item("4").Enabled) form.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
            catch { throw; }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
              // This is a case-sensitive comparison against the same form type named in the
              // attribute.
              return itemEvent.FormTypeEx.Equals("CT_PC_OLGR"); 
            }
            catch { throw; }
        }

        #endregion        
        private Form SetForm(string formUID)
        {
            // The form is found by its unique ID through the shared application connection.
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
