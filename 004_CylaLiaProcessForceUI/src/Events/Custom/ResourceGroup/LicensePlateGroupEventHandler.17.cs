/*
 * Handles SAP Business One data events for the license plate group form. Before an add or update,
 * it fills a new licence plate group document from the form and passes the boolean result of
 * LoadToFormBeforeAdd to SetBubbleEvent. Any exception is shown on the status bar and also stops
 * the event. After a load, the document is read from the form, written back to it, and the form is
 * put in OK mode. HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler: CylaLia.Core.UI.Events.ApplicationDataEvent

    {
        public LicensePlateGroupEventHandler()
            : base()
        { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // If the factory result is not a UIUDOBean, the as-cast gives null and the
            // LoadFromForm call below throws outside the try block, so no status bar message is
            // shown.
            ILicencePlateGroup UDO_WorkCenter = UdoFactoryClass.CreateDocument(System.String.Empty,ObjectTypes.PF_LicPlateGroup) as ILicencePlateGroup;

            ((UIUDOBean)UDO_WorkCenter).LoadFromForm(form);

            try
            {
                base.SetBubbleEvent(((UIUDOBean)UDO_WorkCenter).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // A false bubble flag cancels the add, so the record is not saved after an error.
                base.SetBubbleEvent(false);
            }
            
        }
    
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup UDO_WorkCenter = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.PF_LicPlateGroup) as ILicencePlateGroup;
            
            ((UIUDOBean)UDO_WorkCenter).LoadFromForm(Form);

            try
            {
                base.SetBubbleEvent(((UIUDOBean)UDO_WorkCenter).LoadToFormBeforeAdd(Form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                   BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                base.SetBubbleEvent(false);
            }
           
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup UDO_WorkCenter = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.PF_LicPlateGroup)as ILicencePlateGroup ;

            ((UIUDOBean)UDO_WorkCenter).LoadFromForm(Form);
            ((UIUDOBean)UDO_WorkCenter).LoadToForm(Form);
            // Setting OK mode after writing to the form shows the loaded record as having no
            // unsaved changes.
            Form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
    
}
