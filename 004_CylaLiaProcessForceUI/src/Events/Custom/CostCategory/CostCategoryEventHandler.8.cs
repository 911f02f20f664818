/*
 * Drives a form of type "CT_PC_OCCT" in the SAP Business One UI. It switches the form to add mode
 * before it loads, clicks item "4" when the form status changes, and accepts only item events from
 * that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Native.Common;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [LogExceptions]
    [LogEvent]
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                // The mode is set on the base-class oForm field before the form loads, so the form
                // opens in add mode.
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
                var form = menuEvent.CurrentForm;
                // The click happens only when the form is visible and item "4" is enabled;
                // otherwise the status change does nothing.
                if (form.Visible && form.Items.Item("4").Enabled)
                {
                    form.Items.Item("4").Click();
                }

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
                // string.Equals is ordinal and case-sensitive here, so a differently cased form
                // type is not handled.
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
