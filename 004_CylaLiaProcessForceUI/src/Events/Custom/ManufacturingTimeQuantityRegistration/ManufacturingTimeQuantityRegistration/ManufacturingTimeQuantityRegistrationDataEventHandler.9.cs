/*
 * Refreshes the quantity registration form "DORBEFEN_QtyReg" after its record is added or loaded.
 * Both handlers freeze the active form and fill it through
 * ManufacturingTimeQuantityRegistrationTools, then update the OK button caption. An exception is
 * passed to SetBubbleEvent(false, …) with its message, and the form is always unfrozen in finally.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Controls.Filters;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Constants;
    using CylaLia.ProcessForce.API.Extensions;
    using CylaLia.ProcessForce.Database.Queries.BillOfOperations;
    using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
    using CylaLia.ProcessForce.UI.Utils;
    using CylaLia.ProcessForce.UI.Utils.ExtensionMethods;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_QtyReg")]
    class ManufacturingTimeQuantityRegistrationDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from ActiveForm rather than from businessObjectInfo, so the
            // registration form must be the active one when this fires.
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(activeForm);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(activeForm);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                // On load, the header data sources are cleared before the data is filled, which
                // the add path does not do.
                ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(activeForm);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(activeForm);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(activeForm);
                // Menu "1304" is disabled on every load of this form type.
                ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only data events whose FormTypeEx is "DORBEFEN_QtyReg" reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
        }
    }
}
