/*
 * After a record is added or loaded on the DORBEFEN_QtyReg form, reloads the active form's data
 * and refreshes its OK button caption through ManufacturingTimeQuantityRegistrationTools. Both
 * handlers freeze the form during the update and unfreeze it afterwards. Any exception is caught
 * and passed as a message to SetBubbleEvent with false.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    [EnableEvent("DORBEFEN_QtyReg")]
    [ExtremeLogging]
    class ManufacturingTimeQuantityRegistrationDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is used rather than one looked up from businessObjectInfo.
            var oForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // The matching unfreeze sits in finally, so a failing load never leaves the form
                // frozen.
                oForm.Freeze(true);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(oForm);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(oForm);
            }
            catch (System.Exception e)
            {
                // Nothing is rethrown, so the exception ends here.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                oForm.Freeze(true);
                // Only the load path clears header data sources before reloading.
                ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(oForm);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(oForm);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(oForm);

                // Menu "1304" is disabled after each load, but not after an add.
                ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }


        [ExtremeLogging]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events whose form type is DORBEFEN_QtyReg reach the overrides; this must
            // match the EnableEvent form type above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
        }
    }
}
