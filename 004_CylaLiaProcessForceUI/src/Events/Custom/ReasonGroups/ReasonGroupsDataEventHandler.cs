/*
 * Checks a reason group before the form's data is added. It builds a reason-group document from
 * the active form and lets the add go ahead only if that document accepts the form's values. Any
 * exception raised while loading or checking cancels the add and passes the exception's message to
 * SetBubbleEvent.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ReasonGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonGroups
{
    [EnableEvent("DORBEFEN_ReasonGroups")]
    class ReasonGroupsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptReasonGroup) as IReasonGroup;
                if (document == null)
                {
                    SetBubbleEvent(false);
                }
                try
                {
                    document.LoadFromForm(form);
                    // LoadFromForm runs first so the document holds the form's current values. The
                    // boolean from LoadToFormBeforeAdd then decides whether the add continues.
                    SetBubbleEvent(document.LoadToFormBeforeAdd(form));
                }
                catch (UDOException uex)
                {
                    SetBubbleEvent(false, uex.Message);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Handles only events whose FormTypeEx matches the form type named in the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ReasonGroups");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
