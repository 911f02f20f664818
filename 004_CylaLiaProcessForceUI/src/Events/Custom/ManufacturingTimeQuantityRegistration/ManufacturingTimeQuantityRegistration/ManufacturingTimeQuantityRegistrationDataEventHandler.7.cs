/*
 * Refreshes a custom quantity registration form after a record is added or loaded. Both handlers
 * freeze the active form, fill it through ManufacturingTimeQuantityRegistrationTools, update the
 * OK button caption and then unfreeze it. The load handler also clears the header datasources
 * before filling and disables menu "1304". HandleEvent limits both handlers to the one form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingDocuments.OutputRegistrations;
using CylaLia.ProcessForce.UI.Events.ConcurrentHandlers;
using CylaLia.ProcessForce.UI.Forms.ConcurrentFormExecution;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;
using System;
using static CylaLia.Core.Connection.ConnectionHolder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    /// <summary>
    /// Registers this handler for form type "DORBEFEN_QtyReg"; HandleEvent repeats the same check, so
    /// both strings must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_QtyReg")]
    class ManufacturingTimeQuantityRegistrationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ManufacturingTimeQuantityRegistrationDataEventHandler()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the application's active form, not from
                // businessObjectInfo, so the code relies on the event's form being the active one;
                // an exception here reaches the outer catch, which rethrows it unchanged.
                SAPbouiCOM.Form form = Application.Forms.ActiveForm;

                try
                {
                    // Freezing stops redrawing while several fields change, and the finally block
                    // unfreezes the form even if a step throws.
                    form.Freeze(freeze: true);
                    ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                    ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                     
                }
                catch (Exception ex)
                {
                    // A failed step is reported through SetBubbleEvent with the exception message
                    // instead of being thrown.
                    this.SetBubbleEvent(bubbleEvent: false, ex.Message);
                }
                finally
                {
                    form.Freeze(freeze: false);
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
                SAPbouiCOM.Form form = Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(freeze: true);
                    // Header datasources are emptied first, so the load that follows starts from
                    // blank header values.
                    ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(form);
                    ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                    ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                    Application.Menus.Item("1304").Enabled = false;
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(bubbleEvent: false, ex.Message);
                }
                finally
                {
                    form.Freeze(freeze: false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals compares ordinally and case-sensitively, so only an exact match of the
            // type string is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");
        }
    }
}
