/*
 * After a record loads on the "DORBEFEN_DTReasonCodes" form, builds a down-time reason document
 * from the form's contents and writes it back to the form; after a record is added, clears the
 * "grpCodCmb" field.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // Events from any other form type return false and skip these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                     form.Freeze(true);
                     // Created with an empty key, then filled from the form by LoadFromForm before
                     // LoadToFormAfterLoad writes back to the same form.
                     IDownTimeReason downTimeReason = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttDownTimeReason) as IDownTimeReason;
                     (downTimeReason as UIUDOBean).LoadFromForm(form);
                    (downTimeReason as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch(Exception ex)
                {
                    // Load failures are reported with the exception message rather than rethrown.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs even after a failure, so the form is not left frozen.
                    form.Freeze(false);
                }
               
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as EditText).Value = string.Empty;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
