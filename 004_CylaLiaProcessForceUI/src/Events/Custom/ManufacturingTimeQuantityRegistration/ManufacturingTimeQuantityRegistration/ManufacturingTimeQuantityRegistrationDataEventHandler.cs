/*
 * Refreshes the quantity registration form after a record is added or loaded. Each path freezes
 * the active form, refills it through the shared tool methods and updates the OK button caption.
 * Errors cancel the event with the exception message. The load path also clears header data
 * sources first and disables menu 1304.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    /// <summary>
    /// Events are dispatched here only for forms of type "DORBEFEN_QtyReg"; HandleEvent repeats the
    /// same check per event.
    /// </summary>
    [EnableEvent("DORBEFEN_QtyReg")]
    internal class ManufacturingTimeQuantityRegistrationDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the application's active form, not one looked up from businessObjectInfo, so it
            // relies on the event's form being the one in focus.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while many fields change; the finally block unfreezes
                // even when loading throws.
                form.Freeze(true);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
            }
            catch (System.Exception ex)
            {
                // Reports the failure with the exception message instead of rethrowing it.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Header data sources are cleared before LoadDataToForm refills them; the add path
                // skips this step.
                ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(form);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                // Only the load path disables menu 1304; adding leaves it unchanged.
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is ordinal and case-sensitive, so a form type differing only in letter
            // case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
        }
    }
}
