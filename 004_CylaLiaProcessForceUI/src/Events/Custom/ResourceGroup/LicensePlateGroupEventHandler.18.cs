/*
 * Handles form data events for the license plate group form. Before an add or an update, it builds
 * a DORBEFEN_ORPK document from the form and lets that document's LoadToFormBeforeAdd result
 * decide whether the event goes on. After a load, it reads the form into a fresh document, writes
 * the document back to the form and sets the form to OK mode. HandleEvent limits these handlers to
 * one form type. Each handler creates its own document, so no state is kept between calls.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    class LicensePlateGroupEventHandler: ApplicationDataEvent
    {
        [Log]
        public LicensePlateGroupEventHandler() : base()
        {            
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The document is filled from the form before LoadToFormBeforeAdd is called. That
                // call's boolean return becomes the bubble flag: true lets the add continue, and
                // false stops it.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORPK) as CylaLia.ProcessForce.API.Documents.LicencePlateGroup.ILicencePlateGroup;
                (document as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // A failed check is reported in the status bar and the bubble flag is cleared,
                    // so the add is blocked here.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception)
            {                
                // The outer catch rethrows with a bare throw, which keeps the stack trace. Errors
                // from reading the form, from the factory or from LoadFromForm reach the caller
                // instead of being shown in the status bar.
                throw ;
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
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The update path uses the same LoadFromForm and LoadToFormBeforeAdd steps as the
                // add path, so both saves pass through one pre-save step.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORPK) as CylaLia.ProcessForce.API.Documents.LicencePlateGroup.ILicencePlateGroup;
                (document as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // Same handling as the add path, but with the update error message.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);                    
                    SetBubbleEvent(false);
                    return;
                }                
            }
            catch (Exception)
            {
                // As on the add path, failures outside the inner try are rethrown unchanged to the
                // caller.
                throw ;
            }           
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is read from the form and then written back to it. OK mode is set
                // last so the freshly loaded record is shown as unchanged after the values are
                // written.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORPK) as CylaLia.ProcessForce.API.Documents.LicencePlateGroup.ILicencePlateGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {                
                throw;
            }
            
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_LicPlateGroup" are handled; the match
            // is case-sensitive, so any other form type is ignored.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
            return result;
        }

    }
}
