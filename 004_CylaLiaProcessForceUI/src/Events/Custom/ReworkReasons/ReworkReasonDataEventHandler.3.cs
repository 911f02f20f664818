/*
 * After a form of type "DORBEFEN_RWReasonCodes" loads its data, this builds a rework reason object
 * through the factory, fills it from the form and writes it back with the after-load routine. The
 * form stays frozen while this runs. Any exception cancels the event and passes on its message.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_RWReasonCodes";
            return result;
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // The factory gets an empty first argument and the ReworkReason type, and its
                // result is cast to IReworkReason. Both calls below also cast it to UIUDOBean.
                IReworkReason reworkReason = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ReworkReason) as IReworkReason;
                (reworkReason as API.Core.UIUDOBean).LoadFromForm(oForm);
                (reworkReason as API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // This runs even when loading throws, so the form is not left frozen.
                oForm.Freeze(false);
            }
        }
    }
}
