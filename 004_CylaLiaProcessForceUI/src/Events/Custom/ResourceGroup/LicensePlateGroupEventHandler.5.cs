/*
 * Handles data events for the license plate group form. Before an add or an update, it fills a new
 * license plate group document from the form and lets that document's check result decide whether
 * the operation goes ahead. After a load, it reads the form into the same kind of document, writes
 * it back, and puts the form in OK mode. Each handler creates its own document through the
 * factory, so no state is carried between events. HandleEvent limits handling to forms whose
 * FormTypeEx equals the string given in the EnableEvent attribute.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;

using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A fresh document is created on each event with an empty key. LoadFromForm must
                // run before the check so that the check sees the values the user entered.
                var lincesePlateGroupForm = UdoFactoryClass.CreateDocument(String.Empty, (ObjectTypes)ObjectTypesEx.ctLicencePlateGroup) as ILicencePlateGroup;
                (lincesePlateGroupForm as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean returned by LoadToFormBeforeAdd becomes the bubble state. A true
                    // lets the add continue and a false cancels it.
                    base.SetBubbleEvent((lincesePlateGroupForm as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // An exception from the check is only shown on the status bar and not
                    // rethrown. The bubble state is set to false so the add does not go ahead.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    base.SetBubbleEvent(false);

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var lincesePlateGroupForm = UdoFactoryClass.CreateDocument(String.Empty, (ObjectTypes)ObjectTypesEx.ctLicencePlateGroup) as ILicencePlateGroup;
                (lincesePlateGroupForm as UIUDOBean).LoadFromForm(form);
                try
                {
                    // This runs the same check as the add path. A failure here shows the update
                    // error text instead of the add error text.
                    base.SetBubbleEvent((lincesePlateGroupForm as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    base.SetBubbleEvent(false);

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var lincesePlateGroupForm = UdoFactoryClass.CreateDocument(String.Empty, (ObjectTypes)ObjectTypesEx.ctLicencePlateGroup) as ILicencePlateGroup;
                (lincesePlateGroupForm as UIUDOBean).LoadFromForm(form);
                (lincesePlateGroupForm as UIUDOBean).LoadToForm(form);
                // This is set after LoadToForm, so the form ends in OK mode even though values
                // were just written into it.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so other form types are not handled
                // here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }

}
