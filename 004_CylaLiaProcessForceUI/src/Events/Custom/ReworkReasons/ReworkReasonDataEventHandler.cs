/*
 * Refreshes the rework reason form after its data loads. On a successful data-load or form-load
 * event, it builds a rework reason object from the factory, reads the form's current values into
 * it, and hands it back to the form through its after-load routine. Errors go to SetBubbleEvent
 * with their message.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    internal class ReworkReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this form type reaches the override below, and it matches the EnableEvent
            // attribute string.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RWReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // Failed actions and other event types skip the reload, though the freeze and
                // unfreeze still run.
                if (businessObjectInfo.ActionSuccess
                    && (businessObjectInfo.EventType == BoEventTypes.et_FORM_DATA_LOAD
                        || businessObjectInfo.EventType == BoEventTypes.et_FORM_LOAD))
                {
                    var reasonCodeUdoBean = Factory.UdoFactoryClass
                                                    .CreateDocument(string.Empty, ObjectTypes.ReworkReason) as IReworkReason;
                    reasonCodeUdoBean.LoadFromForm(form);
                    reasonCodeUdoBean.LoadToFormAfterLoad(form);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Being in finally, the unfreeze runs even when loading throws.
                form.Freeze(false);
            }
        }
    }
}
