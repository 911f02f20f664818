/*
 * Handles UI events for forms of type "CT_PC_OCCT": before such a form loads it is put into add
 * mode, and when a visible form's status changes, item "4" is clicked if it is enabled.
 * HandleEvent decides which item events reach this handler by matching the form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Custom.Lotting;
using System;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            
            try
            {
                // Keeps the current form in the oForm member so it can then be opened in add mode.
                oForm = itemEvent.CurrentForm;
                oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            }


            catch (Exception ex)
            {
                throw;
            }
           


        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            
            

            try
            {
                var oForm = menuEvent.CurrentForm;
                if (oForm.Visible)
                {
                    // Only an enabled item is clicked; forms that are not visible are skipped
                    // entirely.
                    if (oForm.Items.Item("4").Enabled)
                    {
                        oForm.Items.Item("4").Click();
                    }

                }

            }




            catch (Exception ex)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           

            try
            {
                // Case-sensitive ordinal match, so any other form type returns false.
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            }

           

            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
