/*
 * Handles the data events of the licence plate group form. Before an add or update, it builds a
 * licence plate group document from the form's fields, and that document's pre-add routine decides
 * whether the event goes on. If that routine throws, a translated error appears in the status bar
 * and the event is cancelled. After a load, the document is read from the form, written back, and
 * the form is set to OK mode. Any other exception is rethrown to the caller.
 */
using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using Translation = CylaLia.Core.Translations.Translation;
using CylaLia.Core.UI.UserForm;

using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.Tree;
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_LicPlateGroup form type, the same type that HandleEvent
    /// matches.
    /// </summary>
    [EnableEvent("DORBEFEN_LicPlateGroup")]    
    class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                // Each event creates a new document through the factory, so no state carries over
                // between events. The document is then filled from the form's current fields.
                ILicencePlateGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
                (bean as UIUDOBean).LoadFromForm(form);


                try
                {
                    // SetBubbleEvent gets the result of the checks on the form data; an exception
                    // there is reported in the status bar and cancels the add.
                    SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // The status text is the translated DORBEFEN_AddError message, a colon, then
                    // the exception message, shown briefly as an error.
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // Cancelling the bubble stops the add, so a failed check never lets the record
                    // be saved.
                    SetBubbleEvent(false);

                }
            }
            catch (Exception ex)
            {
                // Only failures in the pre-add check are turned into a cancelled event. Errors
                // while creating the document or reading the form reach the caller.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                ILicencePlateGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
                (bean as UIUDOBean).LoadFromForm(form);

                try
                {
                    // Updates run the same pre-add check as adds.
                    SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // Same handling as in the add path, except that the message key is
                    // DORBEFEN_UpdateError.
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                
                // The document is read from the form and written straight back, so the form shows
                // the document's view of the loaded data.
                ILicencePlateGroup bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlateGroup) as ILicencePlateGroup;
                (bean as UIUDOBean).LoadFromForm(form);
                (bean as UIUDOBean).LoadToForm(form);
                // Setting OK mode afterwards marks the freshly loaded record as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events are handled only for the DORBEFEN_LicPlateGroup form type, and the match is
                // an exact, case-sensitive string comparison.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
