/*
 * After a down-time reason record loads, this builds a document from the form and writes it back
 * while the form is frozen; after a record is added, it clears the grpCodCmb field.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this exact extended type are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is created empty, filled from the form's values, then used to
                // refresh the same form.
                IDownTimeReason downTimeCode = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otDownTimeReasonCode) as IDownTimeReason;
                (downTimeCode as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (downTimeCode as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception exc)
            {
                // Failures set the bubble event to false with the exception message instead of
                // propagating.
                base.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                // This sits in finally so the form is unfrozen even if loading throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value = string.Empty;
        }
    }
}
