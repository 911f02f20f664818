/*
 * Validates licence plate group forms (form type DORBEFEN_LicPlateGroup) on save and refreshes
 * them on load. Before an add or update, each handler builds an empty licence plate group
 * document, fills it from the open form, and lets the result of LoadToFormBeforeAdd decide whether
 * the save goes ahead. After a load, it rebuilds the document from the form, writes it back, and
 * puts the form in OK mode.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    internal class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler()
        {
        }


        /// <summary>
        /// Passing false to SetBubbleEvent cancels the add. The try covers only
        /// LoadToFormBeforeAdd, so an exception from LoadFromForm is not handled here.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The empty key together with the object type makes the factory return a new group
            // document, which is then filled from the form.
            ILicencePlateGroup lpGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eUdoObjectType_LicencePlateGroup) as ILicencePlateGroup;   
            (lpGroup as UIUDOBean).LoadFromForm(form);
            try
            {
                this.SetBubbleEvent((lpGroup as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch(Exception ex)
            {
                // Any exception blocks the add and shows a translated error with the exception
                // text in the status bar.
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", 
                    SAPbouiCOM.BoMessageTime.bmt_Short, 
                    SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup lpGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eUdoObjectType_LicencePlateGroup) as ILicencePlateGroup;
            (lpGroup as UIUDOBean).LoadFromForm(form);
            try
            {
                // Updates use the same pre-add check as adds, so the same rules apply to both.
                this.SetBubbleEvent((lpGroup as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                    SAPbouiCOM.BoMessageTime.bmt_Short,
                    SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup lpGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eUdoObjectType_LicencePlateGroup) as ILicencePlateGroup;
            (lpGroup as UIUDOBean).LoadFromForm(form);
            (lpGroup as UIUDOBean).LoadToForm(form);
            // Without this, writing values through LoadToForm could leave a freshly loaded record
            // marked as changed.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from other form types are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
