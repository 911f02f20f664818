/*
 * Handles data events for the PDC settings form. On each event, a new PDCSettings document bean is
 * created and filled from the form. After data loads, the bean writes its after-load values back
 * to the form. Before an add, the bean's result is passed to SetBubbleEvent, and any exception is
 * passed on as false with its message.
 */
using System;

using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Localization;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent(FormTypes.PDCSettings)]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public PDCSettingsDataEventHandler()
        {

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var start = DateTime.Now;
            Form form = businessObjectInfo.CurrentForm;
            IPDCSettings bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
            (bean as UIUDOBean).LoadFromForm(form, true);
            (bean as UIUDOBean).LoadToFormAfterLoad(form);
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IPDCSettings bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
            (bean as UIUDOBean).LoadFromForm(form, true);
            try
            {
                // LoadToFormBeforeAdd returns a bool, which is passed as the bubble flag for the
                // add.
                SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception exc)
            {
                // An exception from the bean is reported through the bubble flag with its message
                // and does not propagate out of the handler.
                SetBubbleEvent(false, exc.Message);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Accepts only events whose FormTypeEx matches the form type given in EnableEvent.
            return businessObjectInfo.FormTypeEx == FormTypes.PDCSettings;
        }
    }
}
