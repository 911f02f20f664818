/*
 * Handles data events of the allergen form by moving values between the form and an allergen
 * object from UdoFactoryClass. Before add, update or delete, that object judges the form's values,
 * and a failure shows a status bar error and cancels the action with SetBubbleEvent(false). The
 * update handlers share the tempForm and tempUdo fields, so OnFormDataUpdateAfter relies on
 * OnFormDataUpdateBefore having run first for the same form. HandleEvent limits all of this to
 * forms of type "DORBEFEN_Allergen".
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    [Log]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Taken before the try so that finally can unfreeze the same form on every path.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redraws while values move between form and object; finally
                // releases it whether the check passes, fails or throws.
                form.Freeze(true);

                // The as cast gives null if the factory result is not IAllergen; the next line
                // would then throw, and the catch cancels the add.
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtAllergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd means the add is refused, with the
                // reason in udo.ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, after the message is shown and the error
                // registered.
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
                // Kept in fields so the after-update handler can reload this same object into this
                // same form once the save is done.
                tempForm = businessObjectInfo.CurrentForm;
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtAllergen) as IAllergen;
                tempUdo = udo;
                (udo as UIUDOBean).LoadFromForm(tempForm);

                // A false result refuses the update; unlike add, this handler does not freeze the
                // form.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
                // Any failure here, such as the "Load" source already existing from an earlier
                // update of this form, is swallowed so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the error path.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // The "Load" flag is set to "1" only after the reload, and a failure to set it is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtAllergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides, from the values loaded from the form, whether the delete may
                // go ahead.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtAllergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Writing the values back can mark the form as changed, so it is reset to OK mode;
                // a form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and registered, but nothing is cancelled here.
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
            // Matches the same form type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
