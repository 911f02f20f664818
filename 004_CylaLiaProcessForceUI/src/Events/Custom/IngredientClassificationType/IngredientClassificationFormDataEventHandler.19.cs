/*
 * Validates and reloads an ingredient classification type document as its SAP Business One form is
 * added, updated, deleted or loaded. Each handler asks the factory for a new document with an
 * empty key and fills it from the form with LoadFromForm. It then either checks the data or writes
 * values back to the form. A failed check shows a status-bar message and calls
 * SetBubbleEvent(false) to cancel the action. Update is split across two events: the
 * before-handler stores the form and document in tempForm and tempUdo, and the after-handler reads
 * them, so it depends on the before-handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    /// <summary>
    /// The same form type string is checked again at runtime by HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    [LogTraceScope(ExcludeAssembly = true)]
    [LogDebugScope(AttributeExclude = true)]
    [LogWarningScope(ExcludeAssembly = true)]
    [LogExceptionScope(ExcludeAssembly = true)]
    class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add is saved; the add goes ahead only if LoadToFormBeforeAdd returns
        /// true and nothing throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is read; the finally block unfreezes it
                // even when an exception is thrown.
                form.Freeze(true);
                IIngredientClassificationType ingredientClassificationType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (ingredientClassificationType as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(ingredientClassificationType as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // The message shows the document's own ErrorDescription, and
                    // SetBubbleEvent(false) cancels the add.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingredientClassificationType.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                // Any exception also cancels the add, after it is shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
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
        /// Unlike add and delete, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields so OnFormDataUpdateAfter can write the same
                // document back after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo as set by OnFormDataUpdateBefore; if that step did not run,
        /// they hold whatever an earlier update left.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates a short-number user data source named "Load"; the empty catch means a
                // failure here does not stop the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called in both the try and the catch, so it runs whichever way
                // LoadToForm ends.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Errors are shown and registered, but the update has already been saved, so
                // nothing is cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Sets "Load" to "1" once the reload is done; errors here are ignored as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The delete is cancelled when CanDelete returns false, with the document's
        /// ErrorDescription shown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassificationType ingredientClassificationType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (ingredientClassificationType as API.Core.UIUDOBean).LoadFromForm(form);
                if (!ingredientClassificationType.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingredientClassificationType.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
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

        /// <summary>
        /// After the record is read, the document is filled from the form and written back, so its
        /// values replace what the form shows.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassificationType ingredientClassificationType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (ingredientClassificationType as API.Core.UIUDOBean).LoadFromForm(form);
                (ingredientClassificationType as API.Core.UIUDOBean).LoadToForm(form);
                // Resetting to OK mode marks the freshly loaded record as unchanged; a form in
                // view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                // Load errors are shown and registered but, unlike add, update-before and delete,
                // do not call SetBubbleEvent(false).
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for forms of this type, so the handlers above run only for that form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
