/*
 * Runs checks and refreshes for form data events on the form type "DORBEFEN_Shift". Before an add
 * or an update, it builds a new shift document from the form and lets that document's check decide
 * whether the event goes ahead. After a load, it reads the document from the form, writes it back
 * and returns the form to OK mode. Each handler gets its own document from the factory, so no
 * state carries over between events. HandleEvent answers true only for the matching form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// The same form type string is compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created with an empty key and then filled from the form, so the
                // check below runs on what the form currently holds.
                var donacja = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_Shift) as IShift;
                (donacja as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bool from LoadToFormBeforeAdd becomes the bubble flag, and a false
                    // result cancels the add.
                    base.SetBubbleEvent((donacja as UIUDOBean).LoadToFormBeforeAdd(form));

                }
                catch (Exception ex)
                {
                    base.SetBubbleEvent(false);
                    // An exception in the check is shown as an error on the status bar instead of
                    // being rethrown, and the add is cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(
                    $"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Nothing is done after an add; the body is empty.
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
                var form = businessObjectInfo.CurrentForm;
                var donacja = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_Shift) as IShift;
                (donacja as UIUDOBean).LoadFromForm(form);
                try
                {
                    // This follows the add path but uses the update check and its own translated
                    // error key.
                    base.SetBubbleEvent((donacja as UIUDOBean).LoadToFormBeforeUpdate(form));

                }
                catch (Exception ex)
                {
                    base.SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(
                    $"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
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
                var form = businessObjectInfo.CurrentForm;
                var donacja = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_Shift) as IShift;
                (donacja as UIUDOBean).LoadFromForm(form);
                (donacja as UIUDOBean).LoadToForm(form);
                // Writing values into the form can leave it in update mode, so OK mode is set last
                // to show the loaded record as unchanged.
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
                // Only an exact, case-sensitive match returns true, and every other form type
                // falls through to false.
                if (businessObjectInfo.FormTypeEx == "DORBEFEN_Shift")
                    return true;
            }
            catch (Exception ex)
            {

                throw;
            }
            return false;
        }
    }
}
