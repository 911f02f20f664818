/*
 * Handles SAP Business One form data events for the DORBEFEN_LicPlateGroup form. Before an add or
 * update, it reads the form into a new license plate group document, and that document's
 * LoadToFormBeforeAdd result decides whether the event goes on. Any exception there cancels the
 * event and shows a translated error in the status bar. After a record loads, the form is read
 * into a fresh document, written back, and set to OK mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;
using System;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler() { }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A new document is built for every event, so no state carries from one event to the
            // next. LoadFromForm fills it from the form's current values before it is used.
            ILicencePlateGroup LPG = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicensePlateGroup) as ILicencePlateGroup;
            (LPG as UIUDOBean).LoadFromForm(form);
            try
            {
                // If LoadToFormBeforeAdd throws, the add is blocked and the status bar shows the
                // failure.
                SetBubbleEvent((LPG as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {Ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// The override is empty, so nothing runs after a successful add.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup LPG = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicensePlateGroup) as ILicencePlateGroup;
            (LPG as UIUDOBean).LoadFromForm(form);
            try
            {
                // Update calls the same LoadToFormBeforeAdd method as add, so both paths let the
                // same result allow or block the save.
                SetBubbleEvent((LPG as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception Ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {Ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ILicencePlateGroup LPG = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicensePlateGroup) as ILicencePlateGroup;
            (LPG as UIUDOBean).LoadFromForm(form);
            (LPG as UIUDOBean).LoadToForm(form);
            // Writing values back to the form can mark it as modified. Forcing OK mode afterwards
            // shows the loaded record as unchanged.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_LicPlateGroup are handled, matching the
            // EnableEvent registration.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
