/*
 * Handles form data events for the "DORBEFEN_LicPlateGroup" form type. Before an add or update, it
 * fills a new licence plate group document from the form and lets that document's
 * LoadToFormBeforeAdd result decide whether the event goes ahead. After a load, it writes the
 * document's data back into the form. Each handler builds its own document through the factory, so
 * no state carries over between events.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            // The document starts empty and is cast to UIUDOBean so LoadFromForm can copy the
            // form's current values into it before the check runs.
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
            (doc as UIUDOBean).LoadFromForm(pForm);
            try
            {
                // The validation result becomes the bubble flag, so false stops the add. If it
                // throws, the flag is set to false and the status bar message is shown.
                SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(pForm));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message),
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
            (doc as UIUDOBean).LoadFromForm(pForm);
            try
            {
                // Updates go through the same LoadToFormBeforeAdd check as adds. On an exception
                // the message uses the update error key, and the bubble flag is set to false after
                // the message is shown.
                SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(pForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message),
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
            (doc as UIUDOBean).LoadFromForm(pForm);
            (doc as UIUDOBean).LoadToForm(pForm);
            // Sets OK mode after the values are written back, so the form does not stay in
            // whatever mode those writes left it in.
            pForm.Mode = BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type return false.
            var ret = businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";

            return ret;
        }
    }
}
