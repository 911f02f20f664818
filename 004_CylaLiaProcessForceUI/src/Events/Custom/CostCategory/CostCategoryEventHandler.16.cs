/*
 * Handles SAP Business One events for "CT_PC_OCCT" forms: each one opens in add mode, and on a
 * status change a visible form clicks item "4" when it is enabled.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{

    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                // Setting the mode before the load finishes opens the form ready to add a record.
                oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }
       public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;
                // Item "4" is clicked only on a visible form while it is enabled; otherwise
                // nothing happens.
                if(form.Visible == true)
                if (form.Items.Item("4").Enabled) form.Items.Item("4").Click();
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The match is exact and case-sensitive; a null FormTypeEx throws.
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            }
            catch (Exception)
            {
                throw;
            }
        }
        private Form SetForm(string formUID)
        {
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
