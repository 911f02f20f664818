/*
 * Handles SAP Business One UI data events for the licence plate group form. Before an add or an
 * update, it builds a licence plate group document from the form's contents and lets that
 * document's pre-add check decide whether the event goes on. After a load, it passes the form's
 * values through a new document, writes them back, and returns the form to OK mode. Each handler
 * creates its own document, so calls share no state.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using CylaLia.ProcessForce.API.LookUps;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [LoggingAspect]
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    internal class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The document is filled from the form first, then asked whether adding may proceed; its
        /// returned flag becomes the bubble-event result, so false cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form F;
            ILicencePlateGroup bean;
            F = businessObjectInfo.CurrentForm;
            bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLicencePlateGroup) as ILicencePlateGroup;
            (bean as API.Core.UIUDOBean).LoadFromForm(F);
            try
            {
                SetBubbleEvent((bean as API.Core.UIUDOBean).LoadToFormBeforeAdd(F));
            }
            catch (Exception exc)
            {
                // An exception thrown by the pre-add check is shown on the status bar under the
                // translated add-error text, and the add is cancelled.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exc.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Runs the same pre-add check as the add path and differs only in the translated error key
        /// it reports.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form F;
            ILicencePlateGroup bean;
            F = businessObjectInfo.CurrentForm;
            bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLicencePlateGroup) as ILicencePlateGroup;
            (bean as API.Core.UIUDOBean).LoadFromForm(F);
            try
            {
                SetBubbleEvent((bean as API.Core.UIUDOBean).LoadToFormBeforeAdd(F));
            }
            catch (Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Runs after a record is loaded: the form's values are read into a document, which then
        /// writes itself back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form F;
            ILicencePlateGroup bean;
            F = businessObjectInfo.CurrentForm;
            bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLicencePlateGroup) as ILicencePlateGroup;
            (bean as API.Core.UIUDOBean).LoadFromForm(F);
            (bean as API.Core.UIUDOBean).LoadToForm(F);
            F.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;//prevent from adding record
        }

        /// <summary>
        /// Limits handling to forms whose extended type equals the identifier also given to
        /// EnableEvent; any other form returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
        }
    }
}
