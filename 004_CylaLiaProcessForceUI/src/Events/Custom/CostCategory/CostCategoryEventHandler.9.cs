/*
 * Sets up the SAP Business One Cost Category form: it opens in add mode, and on each status change
 * item "4" is clicked if the form is visible and the item is enabled. HandleEvent restricts
 * handling to this form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent(Globals.FormType.CostCategory)]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                // Add mode is set before the form loads, so it opens for a new entry.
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

                Form oForm = menuEvent.CurrentForm;

                if (oForm.Visible && oForm.Items.Item("4").Enabled)
                    oForm.Items.Item("4").Click();
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // A false result means events from other form types are not handled here.
            return itemEvent.FormTypeEx.Equals(Globals.FormType.CostCategory);
        }
    }
}
