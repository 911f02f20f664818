/*
 * Handles SAPbouiCOM form data events (add, update, delete, load) for ingredient category forms.
 * Each handler builds an ingredient category document through UdoFactoryClass and fills it from
 * the form, then either validates the action or writes the document back to the form. When a check
 * fails or an exception is thrown before add, update or delete, the handler shows a status bar
 * error, registers the exception and calls SetBubbleEvent(false) to cancel the action. The update
 * pair shares state: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Operations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.Items;
using CylaLia.ProcessForce.API.Validations;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Interfaces;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads it. The finally block
                // unfreezes it on every path, including a vetoed add.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(form);
                // The document is built from the current form values. A false result means the add
                // must not go ahead, and the document's ErrorDescription says why.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Cancelling the event stops the record from being added.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An unexpected exception also cancels the add, so a failed check never lets the
                // record through.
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

        /// <summary>
        /// No freeze here. The form and document are kept in fields so OnFormDataUpdateAfter can
        /// reload the form from the same document after the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result vetoes the update and shows the document's own error text.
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

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for this
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The "Load" user data source can only be added once per form, so the exception on
                // later updates is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success path and the error path, so it never
                // stays frozen after a failed reload.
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
                // Sets "Load" to "1" after the reload attempt. Errors are ignored, as with the add
                // above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides on its own whether the category may be removed. A false result
                // cancels the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing covers both the read from the form and the write back to it, so the
                // form redraws only once.
                form.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Writing to the form would leave it marked as changed. Switching to OK mode
                // clears that, but a form in view mode stays read-only. For example, a form loaded
                // in update mode ends in OK mode, while a view-mode form is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load error is only reported. Unlike the add, update and delete handlers, this
                // one does not cancel the event.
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
            // Only events whose form type is "DORBEFEN_IdgCategory" reach these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
