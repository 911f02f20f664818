/*
 * Handles data events for forms whose extended type is "DORBEFEN_DTReasonCodes". After a record
 * loads, it builds a down-time-reason document, fills it from the form and writes it back. After a
 * record is added, it clears one edit field.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing holds off redraws while the document rewrites the form; the finally
                // block releases it.
                form.Freeze(true);
                // The document is filled from the form's current data, then applied back to the
                // form through its UIUDOBean methods.
                var downTimeReason = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DownTimeReason) as IDownTimeReason;
                (downTimeReason as UIUDOBean).LoadFromForm(form);
                (downTimeReason as UIUDOBean).LoadToFormAfterLoad(form);

            }
            catch (Exception e)
            {
                // Any exception from the round trip is reported through SetBubbleEvent with its
                // message.
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Runs even after a failure, so the form is not left frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Empties the grpCodCmb edit field once a new record is added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value = String.Empty;
        }

    }
}
