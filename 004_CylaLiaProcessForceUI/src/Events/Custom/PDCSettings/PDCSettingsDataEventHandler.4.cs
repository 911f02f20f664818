/*
 * Responds to data events on DORBEFEN_PDCSettings forms by handing each form to the bean that
 * GetBeanForForm returns for it. After data loads, the bean refreshes the form, and before an add,
 * the bean's answer decides the event result.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        public PDCSettingsDataEventHandler()
        {
        }
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var time = DateTime.Now;
                var form = businessObjectInfo.CurrentForm;
                var formbean = this.GetBeanForForm(form);
                // Runs only after the form's data has loaded, so the bean works on the loaded
                // values.
                formbean.LoadToFormAfterLoad(form);
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var formbean = this.GetBeanForForm(form);
                try
                {
                    // The bean's boolean becomes the event result, so a false from
                    // LoadToFormBeforeAdd is passed back unchanged.
                    BubbleEvent = formbean.LoadToFormBeforeAdd(form);
                }
                catch (Exception ex)
                {
                    // Only exceptions from the bean are caught here, turned into a false result
                    // plus ErrorText; failures getting the form or bean still propagate.
                    BubbleEvent = false;
                    ErrorText = ex.Message;
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bool handled = false;
                // Only forms of type DORBEFEN_PDCSettings are handled, the same type named in
                // EnableEvent. Every other form type returns false.
                if (businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings")
                {
                    handled = true;
                }
                return handled;
            }
            catch
            {
                throw;
            }
        }
    }
}
