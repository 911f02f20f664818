/*
 * Handles data events for the down-time reason code form. After the form loads, a down-time reason
 * document is created, filled from the form, and then pushes its after-load values back into the
 * form. After a record is added, the "grpCodCmb" field is cleared.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type matches the attribute's form ID are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing during both passes; the finally block
                // unfreezes it even when loading throws.
                form.Freeze(true);
                var downTimeReason = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTimeReason) as IDownTimeReason;
                (downTimeReason as UIUDOBean).LoadFromForm(form);
                (downTimeReason as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // A failure sets the bubble-event flag to false and carries the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Blanks the "grpCodCmb" edit text once the add completes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as EditText).Value = string.Empty;
        }
    }
}
