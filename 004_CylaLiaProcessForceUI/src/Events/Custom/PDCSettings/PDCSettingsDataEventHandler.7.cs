/*
 * Handles SAP Business One data events for forms of type DORBEFEN_PDCSettings. After a load, and
 * before an add, it builds a PDC settings document from the form's current data and passes that
 * document back to the form. The result of the pre-add step decides whether the add continues.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        [LogException(AttributeExclude = true)]
        public PDCSettingsDataEventHandler()
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var start = DateTime.Now;
                Form form = businessObjectInfo.CurrentForm;
                // A new settings document is created for each event, with an empty key. It is
                // filled by LoadFromForm before LoadToFormAfterLoad runs, so these calls must stay
                // in this order.
                IPDCSettings pDCSettings = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings);
                pDCSettings.LoadFromForm(form, true);
                pDCSettings.LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IPDCSettings pDCSettings = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings);
                pDCSettings.LoadFromForm(form, true);
                try
                {
                    // The boolean returned by LoadToFormBeforeAdd becomes the bubble-event flag
                    // for the pending add.
                    SetBubbleEvent(pDCSettings.LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // An exception here is not rethrown. It reports false along with the exception
                    // message.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact form-type match is handled, so events from every other form pass this
            // handler by.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings";
        }
    }
}
