/*
 * Handles SAP Business One form data events for the licence plate group form. Before an add or
 * update, a fresh licence plate group document is created through the factory, filled from the
 * form, and asked to write back to the form; its boolean answer decides whether the event
 * continues. Any exception shows a translated error in the status bar and cancels the event. After
 * a load, the document is read from and written back to the form, which is then set to OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The attribute and HandleEvent both name the same form type, so only that form's events reach
    /// these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    internal class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler()            
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form uiForm = businessObjectInfo.CurrentForm;
            ILicencePlateGroup uiData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TLicencePlateGroup) as ILicencePlateGroup;
            ((UIUDOBean)uiData).LoadFromForm(uiForm);
            try
            {
                // A false result from LoadToFormBeforeAdd cancels the add just as the catch block
                // does.
                SetBubbleEvent(((UIUDOBean)uiData).LoadToFormBeforeAdd(uiForm));
            }
            catch (System.Exception ex)
            {
                // The status bar text reads as the translated add error, a colon, then the
                // exception message.
                ConnectionHolder.Application.StatusBar.SetText($@"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No After Add Supported is only (!) on Current Form
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form uiForm = businessObjectInfo.CurrentForm;
            ILicencePlateGroup uiData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TLicencePlateGroup) as ILicencePlateGroup;
            ((UIUDOBean)uiData).LoadFromForm(uiForm);
            try
            {
                // Updates reuse the before-add write-back, so both paths share its checks.
                SetBubbleEvent(((UIUDOBean)uiData).LoadToFormBeforeAdd(uiForm));
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($@"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form uiForm = businessObjectInfo.CurrentForm;

            ILicencePlateGroup uiData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TLicencePlateGroup) as ILicencePlateGroup;
            ((UIUDOBean)uiData).LoadFromForm(uiForm);
            ((UIUDOBean)uiData).LoadToForm(uiForm);
            // The write-back can mark the form as changed, so OK mode makes the freshly loaded
            // record show as unedited.
            uiForm.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The exact, case-sensitive match means any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
