/*
 * Handles the PDC settings form's data events by building a new bean from the form for each event
 * and letting it write values back. After a load it refreshes the form. Before an add, its result
 * decides whether the add goes ahead.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {

        public PDCSettingsDataEventHandler():base()
        {

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            var oBean =
                UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.PDCSettings) as IPDCSettings;
            (oBean as UIUDOBean).LoadFromForm(frm, true);
            (oBean as UIUDOBean).LoadToFormAfterLoad(frm);
        }

        /// <summary>
        /// LoadFromForm runs outside the try, so an exception there is not turned into a cancelled
        /// add by this handler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            var oBean =
                UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.PDCSettings) as IPDCSettings;
            (oBean as UIUDOBean).LoadFromForm(frm, true);
            try
            {
                // This overload gets only the bean's boolean. False cancels the add without a
                // message from this handler.
                base.SetBubbleEvent((oBean as UIUDOBean).LoadToFormBeforeAdd(frm));
            }
            catch (Exception e)
            {
                // An exception from the bean cancels the add and shows its message.
                base.SetBubbleEvent(false, e.Message);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return  businessObjectInfo.FormTypeEx =="DORBEFEN_PDCSettings";
        }
    }
}
