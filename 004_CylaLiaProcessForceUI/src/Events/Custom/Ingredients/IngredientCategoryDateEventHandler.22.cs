/*
 * Validates and refreshes ingredient category forms of type DORBEFEN_IdgCategory around their data
 * events. Each handler creates a new ingredient category document through the UDO factory and
 * fills it from the form. It then either runs a check on the document or writes the document back
 * to the form. A failed check or any exception shows a status bar error, and before-handlers call
 * SetBubbleEvent(false) so the add, update or delete does not go ahead. Update is split in two:
 * the before-handler keeps the form and document in shared fields that the after-handler reads, so
 * the after-handler needs the before-handler to have run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Handlers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {
        }

        /// <summary>
        /// The form is frozen while the document is built, and the finally block unfreezes it on
        /// every path, errors included.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IIngredientCategory ingredientCategory = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient_Category) as IIngredientCategory;
                (ingredientCategory as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the document rejects the add; its
                // ErrorDescription then gives the reason, and stopping the bubble cancels the add.
                if (!((UIUDOBean)ingredientCategory as UIUDOBean).LoadToFormBeforeAdd(form))
                {

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingredientCategory.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // The exception is registered as well as shown on the status bar, and the add is
                // then cancelled.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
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
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reuses
                // this form and document once the update finishes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient_Category) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This adds a Load user data source, and any failure to add it is ignored so the
                // refresh below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                ((UIUDOBean)tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen here and again in the catch, because this method has no
                // finally block.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            // Load is set to "1" only after the refresh has been attempted, and a failure here is
            // ignored in the same way as the add above.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; } catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IIngredientCategory ingredientCategory = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient_Category) as IIngredientCategory;
                (ingredientCategory as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the category may be removed; when it returns false,
                // its ErrorDescription is shown and the delete is cancelled.
                if (!ingredientCategory.CanDelete())
                {

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingredientCategory.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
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
                // The loaded record is read into a document and written straight back, so the
                // document sets the form's fields.
                var ingredientCategory = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient_Category) as IIngredientCategory;
                (ingredientCategory as UIUDOBean).LoadFromForm(form);
                (ingredientCategory as UIUDOBean).LoadToForm(form);
                // After the write-back the form is put in OK mode, except that a form in view mode
                // keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// This limits the handler to forms whose FormTypeEx equals the type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
