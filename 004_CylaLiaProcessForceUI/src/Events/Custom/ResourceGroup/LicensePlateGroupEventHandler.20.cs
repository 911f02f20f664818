/*
 * Handles SAP Business One data events for the licence plate group form. Before an add or update,
 * it fills a new licence plate group document from the form, and the result of LoadToFormBeforeAdd
 * decides whether the event goes on. An exception shows a translated error in the status bar and
 * cancels the event. After a load, the form data passes through the document and back, and the
 * form is reset to OK mode.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using CylaLia.ProcessForce.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A fresh document is created for each event and filled from the form's current
            // values, so nothing carries over between events.
            ILicencePlateGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLicencePlateGroup) as ILicencePlateGroup;

            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // A false result sets the bubble flag off, which stops SAP from adding the record.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                  string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Cancels the add after any exception so the record is not saved.
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLicencePlateGroup) as ILicencePlateGroup;

            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // Updates run the same before-add routine as adds, so both apply the same checks;
                // only the error message key differs.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                  string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLicencePlateGroup) as ILicencePlateGroup;

            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);
            // Writing values back can mark the form as edited, so OK mode shows the just-loaded
            // record as unchanged.
            form.Mode = BoFormMode.fm_OK_MODE;
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the form type named in the class attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
