/*
 * Handles data events of the PDC settings form. After a record loads, and before one is added, it
 * creates a new PDC settings bean through the UDO factory, fills it from the form, and then lets
 * the bean write back to the form. HandleEvent limits it to this one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.API.Documents.SettingsDocument;
using CylaLia.ProcessForce.BusinessLogic;
using CylaLia.ProcessForce.BusinessLogic.UDO;
using CylaLia.ProcessForce.BusinessLogic.UDO.PDCSettings;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        public PDCSettingsDataEventHandler() { }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A new bean with an empty key is made for each event, so nothing carries over between
            // events.
            var pDCSettingsBean = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PDCSettings) as IPDCSettings;
            (pDCSettingsBean as UIUDOBean).LoadFromForm(form, true);
            (pDCSettingsBean as UIUDOBean).LoadToFormAfterLoad(form);
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var pDCSettingsBean = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PDCSettings) as IPDCSettings;
            (pDCSettingsBean as UIUDOBean).LoadFromForm(form, true);
            try
            {
                // The bean's result decides whether the add goes ahead; an exception cancels it
                // and shows its message.
                base.SetBubbleEvent((pDCSettingsBean as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match on the same form type named in the attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings";
        }
    }
}
