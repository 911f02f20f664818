/*
 * Reacts to the data events of forms whose type is "DORBEFEN_IdgCategory", which HandleEvent
 * checks. Before an add, update or delete, it asks the factory for a new ingredient category
 * document, fills it from the form and runs the matching check. A failed check or any exception
 * shows an error on the status bar and calls SetBubbleEvent(false) to stop the action. After a
 * load, it writes the document back onto the form and puts the form in OK mode unless it is in
 * view mode. The update pair shares tempForm and tempUdo, so OnFormDataUpdateAfter relies on
 * OnFormDataUpdateBefore having run first for the same form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Enums;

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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from repainting while values are read and written. The
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                API.Documents.Ingredients.IIngredientCategory IngredientCategoryObject =
                    UdoFactoryClass.CreateDocument(
                        string.Empty,
                        ObjectTypes.IngredientCategory
                        )
                    as API.Documents.Ingredients.IIngredientCategory;

                (IngredientCategoryObject as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the document rejects the form data, and
                // ErrorDescription then holds the message shown to the user.
                if (!(IngredientCategoryObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        IngredientCategoryObject.ErrorDescription);
                    // Cancelling the bubble event keeps the add from going ahead.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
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
                // These are stored in fields rather than locals so that OnFormDataUpdateAfter can
                // reuse the same form and the same loaded document.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo =
                    UdoFactoryClass.CreateDocument(
                        string.Empty,
                        ObjectTypes.IngredientCategory
                        )
                    as API.Documents.Ingredients.IIngredientCategory;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    // Cancelling here stops the update, but tempForm and tempUdo keep the values
                    // set above.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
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
                // Any exception from adding the "Load" source is ignored, so a source that is
                // already on the form from an earlier update does not stop the handler.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // The form is unfrozen both here and in the catch because this block has no
                // finally.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // "Load" is set to "1" only after the document has been written back to the form.
                // Errors here are ignored, as with the add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                API.Documents.Ingredients.IIngredientCategory IngredientCategoryObject =
                    UdoFactoryClass.CreateDocument(
                        string.Empty,
                        ObjectTypes.IngredientCategory
                        )
                    as API.Documents.Ingredients.IIngredientCategory;

                (IngredientCategoryObject as UIUDOBean).LoadFromForm(form);

                // CanDelete decides from the values loaded from the form whether removal is
                // allowed. When it returns false, ErrorDescription carries the reason.
                if (!IngredientCategoryObject.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        IngredientCategoryObject.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                API.Documents.Ingredients.IIngredientCategory IngredientCategoryObject =
                    UdoFactoryClass.CreateDocument(
                        string.Empty,
                        ObjectTypes.IngredientCategory
                        )
                    as API.Documents.Ingredients.IIngredientCategory;

                (IngredientCategoryObject as UIUDOBean).LoadFromForm(form);

                (IngredientCategoryObject as UIUDOBean).LoadToForm(form);

                // Writing values back can change the form mode, so the form is reset to OK mode. A
                // form in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are only reported, with no SetBubbleEvent call, because this handler
                // runs after the load.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx equals this string exactly reach the handlers above.
            // The comparison is ordinal and case sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
