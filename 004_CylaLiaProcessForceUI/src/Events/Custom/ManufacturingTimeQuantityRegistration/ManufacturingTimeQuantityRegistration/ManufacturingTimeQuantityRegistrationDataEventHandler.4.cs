/*
 * Refreshes the quantity registration form after the SAP Business One client adds or loads its
 * business object. Each handler takes the active form, freezes it while helper methods refill its
 * data and update the OK button caption, then unfreezes it. Any exception is passed to
 * SetBubbleEvent with false and its message. HandleEvent limits handling to one form type.
 */
using SAPbouiCOM;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    [EnableEvent("DORBEFEN_QtyReg")]
    class ManufacturingTimeQuantityRegistrationDataEventHandler : ApplicationDataEvent
    {
        #region Events Handlers

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form); 
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading throws.
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                // Only the load path clears header data sources before refilling them; the add
                // path does not.
                ManufacturingTimeQuantityRegistrationTools.ClearHeaderDatasources(form);
                ManufacturingTimeQuantityRegistrationTools.LoadDataToForm(form);
                ManufacturingTimeQuantityRegistrationTools.UpdateOKButtonCaption(form);
                // Menu 1304 is disabled after each load; the add path leaves it unchanged.
                ConnectionHolder.Application.Menus.Item("1304").Enabled = false;
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        /// <summary>
        /// Only form type "DORBEFEN_QtyReg" is handled; other business object events are ignored,
        /// matching the EnableEvent attribute on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive.
            var handle = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_QtyReg");

            return handle;
        }


        #endregion
    }
}
