/*
 * Decides, before a reason-code form's data is added, the value passed to SetBubbleEvent. It
 * builds an IReasonCode document from the factory, fills it from the active form, and uses the
 * boolean from LoadToFormBeforeAdd as that value. HandleEvent limits the handler to forms of type
 * DORBEFEN_ReasonCodes.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ReasonCode;
using SAPbouiCOM;
using UDOException = CylaLia.ProcessForce.API.Core.UDOException;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonCodes
{
    [EnableEvent("DORBEFEN_ReasonCodes")]
    internal class ReasonCodesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both loading steps below read from and write to this same form.
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                // An empty token is passed because the document is filled from activeForm below.
                IReasonCode document =
                    UdoFactoryClass.CreateDocument(token: string.Empty, objectType: ObjectTypes.ReasonCode) as
                        IReasonCode;
                // The as-cast yields null when the factory returns an object that is not an
                // IReasonCode, and that case passes false to SetBubbleEvent.
                if (document == null)
                {
                    SetBubbleEvent(false);
                }

                try
                {
                    // LoadFromForm runs first so the document holds the form's values before
                    // LoadToFormBeforeAdd is called.
                    document.LoadFromForm(activeForm);
                    SetBubbleEvent(document.LoadToFormBeforeAdd(activeForm));
                }
                catch (UDOException exception)
                {
                    // Both catch branches pass false with the exception message, so a failure in
                    // either call becomes a false bubble value rather than an exception leaving
                    // the handler.
                    SetBubbleEvent(false, exception.Message);
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                }
            }
            catch (Exception exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is ordinal and case-sensitive, so only the exact type
                // DORBEFEN_ReasonGroups-style string DORBEFEN_ReasonCodes matches.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ReasonCodes") || false;

            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
