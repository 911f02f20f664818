/*
 * Fills the "DORBEFEN_QtyReg" form after a record is added or loaded, using
 * ManufacturingTimeQuantityRegistrationTools, and then refreshes its OK button caption.
 * HandleEvent filters events so that only this form type reaches the two handlers. Each handler
 * freezes the active form while it updates and unfreezes it in finally, so the form is released
 * even when loading fails. Errors in the update are passed to SetBubbleEvent(false, message)
 * instead of being thrown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    [Log]
    [EnableEvent("DORBEFEN_QtyReg")]
    internal class ManufacturingTimeQuantityRegistrationDataEventHandler : ApplicationDataEvent
    {
        public ManufacturingTimeQuantityRegistrationDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is taken as the form that raised the event; an error getting it
                // reaches the outer catch and is rethrown.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                    ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Loading clears the header data sources first so that values from the
                    // previously shown record do not remain; the add path skips this step.
                    ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(form);
                    ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                    ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                    // Menu item 1304 is disabled only after a load; the add path leaves it
                    // unchanged.
                    ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
            try
            {
                // The comparison is ordinal and case-sensitive; a null FormTypeEx throws, and the
                // exception is rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
