/*
 * Handles data events for forms of type "DORBEFEN_Allergen": before an add, update or delete it
 * builds an allergen document from the form and lets it validate, and after a load or update it
 * writes the document back to the form. Each handler gets a new document from the factory and
 * fills it with LoadFromForm before calling a check or LoadToForm. A check that fails or throws
 * shows a status bar error, logs any exception and sets the bubble event to false, which cancels
 * the operation. An update spans two calls: the before-handler saves the form and the document in
 * instance fields, and the after-handler reads them, so it relies on the before-handler having run
 * for the same form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document is built and checked, and the finally block
        /// unfreezes it on both the success and the failure path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen Udo;
                Udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctp_Allergen)) as IAllergen;
                (Udo as UIUDOBean).LoadFromForm(form);
                // A false result means validation failed, and the document's ErrorDescription
                // gives the message shown to the user.
                if (!((Udo as UIUDOBean).LoadToFormBeforeAdd(form)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter reuses this
                // form and this document once the update has been saved.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctp_Allergen)) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a user data source named Load to the form, and any exception is swallowed
                // so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // Writes the document captured before the update back to the form, and the form is
            // unfrozen on both the success path and the error path.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets Load to "1" after the reload, and a failure here is ignored in the same way
                // as the add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen Udo;
                Udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctp_Allergen)) as IAllergen;
                (Udo as UIUDOBean).LoadFromForm(form);
                // A delete goes ahead only when CanDelete returns true; otherwise the document's
                // ErrorDescription is shown and the event is cancelled.
                if (!Udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen Udo;
                Udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ctp_Allergen)) as IAllergen;
                (Udo as UIUDOBean).LoadFromForm(form);
                (Udo as UIUDOBean).LoadToForm(form);
                // Writing the loaded data into the form may change its mode, so any form not in
                // view mode is put back into OK mode, which shows no pending changes.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly matches this string are handled, and the
            // comparison is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
