/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_DTReasonCodes": after a record
 * loads, a down-time-reason document reads the form and then writes its after-load state back, and
 * after an add, the grpCodCmb field is emptied.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.ErrorException;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type return false here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";

        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds redraws while the document object reads and rewrites the form,
                // and the finally block unfreezes it even when loading throws.
                form.Freeze(true);
                var UDODTReason = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoDownTimeReason) as IDownTimeReason;
                (UDODTReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (UDODTReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception err1)
            {
                // A failure is reported through SetBubbleEvent with the exception message instead
                // of being rethrown.
                SetBubbleEvent(false, err1.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
       
            public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
                // After an add, the grpCodCmb edit text is set to empty.
                var Box = businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as EditText;
                Box.Value = string.Empty;
            }
    }
}
