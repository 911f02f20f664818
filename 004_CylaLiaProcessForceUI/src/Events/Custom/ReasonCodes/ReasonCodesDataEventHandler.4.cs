/*
 * Before a reason code form adds a record, builds a reason code document from the active form. The
 * add goes ahead only if writing the document back before the add reports success. Any exception
 * cancels the add and carries the exception message.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ReasonCode;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonCodes
{
    [EnableEvent("DORBEFEN_ReasonCodes")]
    class ReasonCodesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from the event argument.
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            IReasonCode reasonCode = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ReasonCode) as IReasonCode;

            // When creation fails, bubbling is turned off but the try block still runs. The
            // cast-and-call on null then throws, and the general catch also cancels the add.
            if (reasonCode == null)
                SetBubbleEvent(false);

            try
            {
                ((UIUDOBean)reasonCode).LoadFromForm(activeForm);
                // The boolean from LoadToFormBeforeAdd alone decides whether the add continues.
                SetBubbleEvent(((UIUDOBean)reasonCode).LoadToFormBeforeAdd(activeForm));
            }
            catch (API.Core.UDOException ex)
            {
                // The UDOException catch must come before the general one, because C# rejects a
                // specific catch placed after a catch for Exception.
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ReasonCodes");
        }
    }
}
