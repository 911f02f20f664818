/*
 * Before a reason group form adds a record, builds a reason group document from the active form.
 * The add proceeds only if writing the document back before the add succeeds. Any exception
 * cancels the add and shows its message.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ReasonGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonGroups
{
    [EnableEvent("DORBEFEN_ReasonGroups")]
    class ReasonGroupsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the application's active form, not from the event argument.
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            IReasonGroup reasonGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ReasonGroup) as IReasonGroup;

            // A failed creation sets bubbling off, but the code below still runs. Calling through
            // the null reference throws, and the general catch then cancels with that message.
            if (reasonGroup == null)
                SetBubbleEvent(false);

            try
            {
                ((UIUDOBean)reasonGroup).LoadFromForm(activeForm);
                // The return value of LoadToFormBeforeAdd determines whether the add is allowed.
                SetBubbleEvent(((UIUDOBean)reasonGroup).LoadToFormBeforeAdd(activeForm));
            }
            catch (API.Core.UDOException ex)
            {
                // UDOException is caught before Exception, since C# requires the more specific
                // catch to come first.
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ReasonGroups");
        }
    }
}
