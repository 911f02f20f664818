/*
 * Reacts to the quantity registration form's data events. After a record is added or loaded, it
 * refills the active form through the shared tools class and updates the OK button caption. The
 * load path also clears the header data sources first and disables menu 1304.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    [EnableEvent("DORBEFEN_QtyReg")]

    /// <summary>
    ///  Zdarzenia Formularza Rejestracji Postępu
    /// </summary>
    internal class ManufacturingTimeQuantityRegistrationDataEventHandler : ApplicationDataEvent
    {
        public ManufacturingTimeQuantityRegistrationDataEventHandler()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the application's currently active form; businessObjectInfo is not consulted to
            // find it.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suppresses redraws during the updates, and the finally block unfreezes
                // the form even when a tool call throws.
                form.Freeze(true);

                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
            }
            catch (System.Exception e)
            {
                // A failure is reported through SetBubbleEvent with the exception message instead
                // of propagating.
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                // Unlike the add path, header data sources are cleared before LoadDataToForm
                // refills the form.
                ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(form);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                // Menu 1304 is disabled after each successful load; the add path leaves it
                // unchanged.
                Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
            }
            catch (System.Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_QtyReg" are handled; the comparison is
            // case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
        }
    }
}
