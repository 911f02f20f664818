/*
 * Handles data events for forms of extended type "DORBEFEN_DTReasonCodes". After a record loads,
 * it builds a down-time reason document, reads the form into it and writes its after-load state
 * back. After an add, it clears the grpCodCmb field.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Routings;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this extended type are handled, so other forms never reach the
            // callbacks below.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing holds redraws while the document reads and rewrites the form; the
                    // finally block unfreezes it even when loading throws.
                    form.Freeze(true);
                    var obj = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTimeReason) as CylaLia.ProcessForce.API.Documents.IDownTimeReason;
                    (obj as UIUDOBean).LoadFromForm(form);
                    (obj as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception Exc)
                {
                    // A load error is reported with its message and the event is marked not to
                    // bubble, rather than propagating.
                    SetBubbleEvent(false, Exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After an add, the grpCodCmb edit field is emptied so no code ID stays on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Code ID on add APP-501
            try
            {
                (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value = string.Empty;
            }
            catch (Exception e)
            {

                throw;
            }
        }
    }
}
