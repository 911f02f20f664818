/*
 * Before a reason-codes form adds its record, this handler builds a reason code document from the
 * form's fields and lets the add go on only if the document's before-add check passes. A failure
 * or any exception cancels the add, with the exception's message where one is caught. HandleEvent
 * limits the handler to the matching form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ReasonCode;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonCodes
{
    [EnableEvent("DORBEFEN_ReasonCodes")]
    class ReasonCodesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = null;
            try
            {
                // The form is taken from the application's active form, not from
                // businessObjectInfo.
                frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                var rc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.typeReasonCodes) as IReasonCode;
                if (rc == null) { SetBubbleEvent(false); }
                try
                {
                    (rc as UIUDOBean).LoadFromForm(frm);
                    // The return value of LoadToFormBeforeAdd decides the outcome: false cancels
                    // the add and true lets it proceed.
                    SetBubbleEvent((rc as UIUDOBean).LoadToFormBeforeAdd(frm));
                }
                catch (UDOException ex) { SetBubbleEvent(false, ex.Message); }
                catch (System.Exception ex1) { SetBubbleEvent(false, ex1.Message); }
            }
            catch (System.Exception) { throw; }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from this form type reach OnFormDataAddBefore.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ReasonCodes");
        }
    }
}
