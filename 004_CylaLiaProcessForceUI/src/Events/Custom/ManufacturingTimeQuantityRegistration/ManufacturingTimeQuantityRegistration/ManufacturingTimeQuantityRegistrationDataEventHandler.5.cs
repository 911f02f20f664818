/*
 * Handles the add and load data events for the "DORBEFEN_QtyReg" form. After a record is added or
 * loaded, it freezes the active form, fills it through ManufacturingTimeQuantityRegistrationTools
 * and sets the OK button caption, then unfreezes the form. On load it also clears the header data
 * sources first and disables menu item "1304". Failures inside the frozen block are passed to
 * SetBubbleEvent with their message instead of being thrown.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    /// <summary>
    /// Both this attribute and HandleEvent name the form type "DORBEFEN_QtyReg"; if the form type
    /// changes, both must change or the handler stops firing.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QtyReg")]
    internal class ManufacturingTimeQuantityRegistrationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is whichever form is active when the event fires; businessObjectInfo is
                // not used to find it.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                    ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                }
                catch (Exception err)
                {
                    // A failure is reported through SetBubbleEvent(false, message) rather than
                    // thrown.
                    this.SetBubbleEvent(false, err.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading
                    // throws.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so only failures in getting the form or unfreezing it leave
                // the method.
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    // Header data sources are cleared before loading here; the add path skips this
                    // step.
                    ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(form);
                    ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                    ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
                }
                catch (Exception err)
                {
                    this.SetBubbleEvent(false, err.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match, and a null FormTypeEx throws instead of
            // returning false.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
        }
    }
}
