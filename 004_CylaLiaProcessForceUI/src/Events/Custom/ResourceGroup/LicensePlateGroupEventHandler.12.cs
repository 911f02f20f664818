/*
 * Handles SAP Business One data events for the license plate group form. Before an add or an
 * update, each handler builds a fresh license plate group document from the factory and copies the
 * form's values into it. The document's LoadToFormBeforeAdd result then decides through
 * SetBubbleEvent whether the save goes ahead, and any exception from that check cancels the save
 * with a status bar error. After a load, the document is read from the form, written back to it,
 * and the form is put in OK mode. No state is kept between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicensePlateGroupEventHandler" /> class.
        /// </summary>
public LicensePlateGroupEventHandler()
        {
        }
#pragma warning disable
        [Log("extreeme")]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // Each event gets its own new document, so nothing is carried over from an earlier
                // event on the same form.
                var LicencePlateGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicensePlateGroup) as ILicencePlateGroup;
                (LicencePlateGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // LoadFromForm must run before this check so that it sees the current form
                    // values; true lets SAP continue the add and false cancels it.
                    SetBubbleEvent((LicencePlateGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // A validation exception is reported in the status bar and not rethrown, and
                    // the save is cancelled through SetBubbleEvent here.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Errors outside the validation step, such as document creation or reading the
                // form, are rethrown unchanged and are not shown in the status bar.
                throw;
            }
        }
        [Log("extreeme")]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after a successful add.
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
        [Log("extreeme")]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // An update goes through the same LoadToFormBeforeAdd check as an add; only the
                // translated error key differs.
                var LicencePlateGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicensePlateGroup) as ILicencePlateGroup;
                (LicencePlateGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((LicencePlateGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // As for an add, the error is reported and not rethrown, and the update is
                    // cancelled.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        [Log("extreeme")]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var LicencePlateGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicensePlateGroup) as ILicencePlateGroup;
                (LicencePlateGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (LicencePlateGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // LoadToForm has just written values into the form, so the mode is set to OK
                // afterwards to show the loaded record as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                throw;
            }

        }
        [Log("extreeme")]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is a case-sensitive exact match on the same form type string as the
                // attribute, so events from other forms are not handled here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
            }
            catch (Exception e)
            {
                throw;
            }
        }
#pragma warning restore

    }
}
