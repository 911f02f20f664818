/*
 * Validates ingredient template data and writes it back to the form around the SAP Business One
 * add, update, delete and load events, for forms of type "DORBEFEN_IgdTmpl". Each handler gets an
 * ingredient template object from the factory, fills it from the form, then checks it or writes it
 * back. A failed check shows a status bar error and cancels the event by setting the bubble flag
 * to false. The update handlers share the tempForm and tempUdo fields, so OnFormDataUpdateAfter
 * relies on OnFormDataUpdateBefore having run first for the same form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Assigned before the try so the catch block can thaw the same form.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // This freeze is released here only when the add is cancelled.
                tempForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result means the add must not go ahead, and udo.ErrorDescription holds
                // the reason shown to the user.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // Any exception counts as a failed check: the add is cancelled and the form thawed
                // so it is not left frozen.
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unfreezes the form left frozen by OnFormDataAddBefore, which only thaws it when the
        /// add is cancelled, so a successful add stays frozen until this runs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
            businessObjectInfo.CurrentForm.Update();
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // Kept in a field because OnFormDataUpdateAfter reloads the form from this same
                // object instead of building a new one.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding the "Load" user data source throws if it cannot be added, for example
                // when an earlier update on this form already created it. That exception is
                // ignored so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);

                // Freeze(false) is called in both the success and the catch branch, so a failed
                // reload does not leave the form frozen.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Set only after the reload attempt, and any error here is ignored like the add
                // above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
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
                // The finally block releases this freeze whether the check passes, fails or
                // throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete decides from the filled object alone; false cancels the delete with
                // the reason from ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The object is filled from the form and written straight back, so whatever
                // LoadToForm sets appears on the freshly loaded record.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                // Writing to the form can switch it to update mode. Resetting it to OK keeps a
                // just-loaded record from looking edited, and a form in view mode is left as it
                // is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are only reported; unlike the before handlers, nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_IgdTmpl" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
