/*
 * Runs data-event checks for forms of type "DORBEFEN_Allergen", using an allergen document made by
 * UdoFactoryClass and filled from the form. Before an add, update or delete, the document
 * validates the form's data; on failure or exception the handler shows a status-bar error, records
 * exceptions and cancels the event with SetBubbleEvent(false). After a load, the document writes
 * its data back into the form and the form is put in OK mode unless it is in view mode. The update
 * handlers share state: the before handler keeps the form and document in tempForm and tempUdo,
 * and the after handler reloads from them, so it relies on the before handler having run for the
 * same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads the form; the finally block
                // unfreezes it even if the add is cancelled or an exception is thrown.
                uiForm.Freeze(true);

                // A new document is created, then filled from the form's current field values
                // before any check runs.
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(uiForm);

                // A false result means the pre-add check failed, and udo.ErrorDescription holds
                // the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(uiForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);

                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                // An exception also cancels the add, so data that could not be checked is never
                // added.
                SetBubbleEvent(false);
            }
            finally { uiForm.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both the form and the document go into fields so that OnFormDataUpdateAfter can
                // reuse the same document without reading the form again.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the update, with tempUdo.ErrorDescription as the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from this add is ignored, so the reload below still runs if the
                // add fails.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }

            try
            {

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success path and the error path.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // The "Load" value is set to "1" only after the reload has been tried, and a
                // failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiForm = businessObjectInfo.CurrentForm;
            try
            {
                uiForm.Freeze(true);

                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(uiForm);

                // CanDelete decides whether the record may be removed; if it returns false, the
                // delete is cancelled with its ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally { uiForm.Freeze(false); }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiForm = businessObjectInfo.CurrentForm;
            try
            {
                uiForm.Freeze(true);

                // The document reads the loaded values from the form and writes its own data back
                // into the same form.
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(uiForm);
                (udo as UIUDOBean).LoadToForm(uiForm);
                // A form in view mode keeps that mode; any other mode is set to OK mode after the
                // load.
                if (uiForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    uiForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally { uiForm.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only for forms whose FormTypeEx matches the type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
