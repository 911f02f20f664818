/*
 * Checks and refills licence plate group records on the "DORBEFEN_LicPlateGroup" form around add,
 * update and load. Each handler builds a fresh ILicencePlateGroup through UdoFactoryClass, fills
 * it from the form with LoadFromForm, and then lets it validate or write back. A false result or
 * an exception cancels the add or update through SetBubbleEvent(false), and an exception's message
 * is shown on the status bar.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using System;
using CylaLia.Core.Translations;
using SBOApp = CylaLia.Core.Connection.ConnectionHolder;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        
        public LicensePlateGroupEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            // LoadFromForm runs before the try block, so an exception while reading the form is
            // not turned into a status-bar message here.
            ILicencePlateGroup licencePlateGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
            (licencePlateGroup as UIUDOBean).LoadFromForm(pForm);
            try
            {
                // The bool returned by LoadToFormBeforeAdd decides whether the add goes on: true
                // lets the event continue, false cancels it.
                this.SetBubbleEvent((licencePlateGroup as UIUDOBean).LoadToFormBeforeAdd(pForm));
            }
            catch (Exception e)
            {
                SBOApp.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }

        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            ILicencePlateGroup licencePlateGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
            (licencePlateGroup as UIUDOBean).LoadFromForm(pForm);
            try
            {
                // Updates are also checked with LoadToFormBeforeAdd, and its result allows or
                // cancels the update in the same way.
                this.SetBubbleEvent((licencePlateGroup as UIUDOBean).LoadToFormBeforeAdd(pForm));
            }
            catch (Exception e)
            {
                SBOApp.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            ILicencePlateGroup licencePlateGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
            (licencePlateGroup as UIUDOBean).LoadFromForm(pForm);
            (licencePlateGroup as UIUDOBean).LoadToForm(pForm);
            // Setting OK mode after LoadToForm has written into the form leaves the freshly loaded
            // record shown as unchanged.
            pForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

        }
        
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
