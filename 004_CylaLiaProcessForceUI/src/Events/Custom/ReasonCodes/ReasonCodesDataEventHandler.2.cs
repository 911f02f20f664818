/*
 * Before a form of type "DORBEFEN_ReasonCodes" adds a record, the handler creates a reason code
 * document and fills it from the active form. It then calls LoadToFormBeforeAdd and hands the
 * boolean result to SetBubbleEvent; if an exception is thrown, it passes false and the exception
 * message instead. HandleEvent limits the handler to that form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonCodes
{
    using System;

    using global::CylaLia.ProcessForce.API.Core.Factory;

    using global::CylaLia.Core.Connection;
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;

    using global::CylaLia.ProcessForce.API.Core;
    using global::CylaLia.ProcessForce.API.Documents.ReasonCode;

    [EnableEvent("DORBEFEN_ReasonCodes")]
    internal class ReasonCodesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            var rgProvider = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonCode) as IReasonCode;
            if (rgProvider == null)
                SetBubbleEvent(false);
            try
            {
                (rgProvider as UIUDOBean).LoadFromForm(form);
                // LoadFromForm runs first so the document holds the form's values before
                // LoadToFormBeforeAdd runs. That call's bool return becomes the bubble value.
                SetBubbleEvent((rgProvider as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (UDOException E)
            {
                SetBubbleEvent(false, E.Message);
            }
            catch (Exception E)
            {
                SetBubbleEvent(false, E.Message);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ReasonCodes");
        }
    }
}
