/*
 * Validates and refreshes licence plate group records on one form type in the SAP Business One
 * client. Before an add or update, each handler builds a fresh licence plate group document from
 * the form's current data and runs a check whose result decides whether the event continues. After
 * a record loads, the document is read from the form and written back, and the form is returned to
 * OK mode. HandleEvent limits all of this to the one form type.
 */
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // A new document object is created for each event, so no state is shared between
            // events or handlers.
            var resourceGroupEventHandler = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFLicencePlateGroup) as CylaLia.ProcessForce.API.Documents.LicencePlateGroup.ILicencePlateGroup;
            (resourceGroupEventHandler as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The result of the check decides whether the add goes on. If the check throws,
                // the status bar message is shown and the add is stopped.
                this.SetBubbleEvent((resourceGroupEventHandler as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The message joins a translated prefix and the exception text, and is shown
                // briefly as an error.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // LoadFromForm runs before the try block, so an exception it throws is not turned into
            // the status bar message.
            var resourceGroupEventHandler = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFLicencePlateGroup) as CylaLia.ProcessForce.API.Documents.LicencePlateGroup.ILicencePlateGroup;
            (resourceGroupEventHandler as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // Updates use the same check as adds.
                this.SetBubbleEvent((resourceGroupEventHandler as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var resourceGroupEventHandler = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFLicencePlateGroup) as CylaLia.ProcessForce.API.Documents.LicencePlateGroup.ILicencePlateGroup;
            (resourceGroupEventHandler as API.Core.UIUDOBean).LoadFromForm(form);
            (resourceGroupEventHandler as API.Core.UIUDOBean).LoadToForm(form);
            // LoadToForm writes to the form, so the mode is reset to show the loaded record as
            // unchanged.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when the form type equals this exact string, the same one given in
            // the class attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
