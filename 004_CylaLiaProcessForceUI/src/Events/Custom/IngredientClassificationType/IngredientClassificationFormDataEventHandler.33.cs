/*
 * Checks and reloads an ingredient classification type form around the SAP Business One form-data
 * events for add, update, delete and load. Each active handler builds an ingredient classification
 * type document through UdoFactoryClass, fills it from the form with LoadFromForm, then either
 * validates it or writes it back to the form. A failed check or a caught exception shows a
 * status-bar message and calls SetBubbleEvent(false), which cancels the pending action. The update
 * pair shares the form and document through the tempForm and tempUdo fields, so the after-update
 * handler depends on the before-update handler having run first on the same instance.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        { }

        #region Add

        /// <summary>
        /// Before an add, LoadToFormBeforeAdd runs on a fresh document holding the form's current
        /// values. A false result shows the document's ErrorDescription and cancels the add.
        /// </summary>
        [extreeme]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written.
                    // The finally block unfreezes it on every path, including failures.
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientClassificationType Udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;

                    (Udo as API.Core.UIUDOBean).LoadFromForm(form);

                    if (!(Udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }

                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    // After the message is shown, the exception is also registered, and the add is
                    // cancelled exactly as for a failed check.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // The inner catch already handles every Exception, so only a failure outside it
                // reaches here, such as reading CurrentForm. The bare throw rethrows it with its
                // stack intact.
                throw;
            }
        }

        /// <summary>
        /// After an add no work is done; the handler only keeps the same rethrowing shape as the
        /// others.
        /// </summary>
        [extreeme]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion Add

        #region Update

        /// <summary>
        /// The form and document are stored in fields rather than locals because
        /// OnFormDataUpdateAfter reuses both. Unlike add and delete, this handler does not freeze
        /// the form.
        /// </summary>
        [extreeme]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // A false result from LoadToFormBeforeUpdate shows the document's
                    // ErrorDescription and cancels the update.
                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Works only on tempForm and tempUdo as set by the last OnFormDataUpdateBefore;
        /// businessObjectInfo is not read here.
        /// </summary>
        [extreeme]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding the user data source throws if "Load" already exists on this form,
                    // for example on a second update. The empty catch lets those later updates
                    // continue to the reload.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // There is no finally block here, so the form is unfrozen separately on the
                    // success path and in the catch.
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
                    // "Load" is set to "1" only after LoadToForm has finished or failed. Errors
                    // here are swallowed like the add above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion Update

        #region Delete

        [extreeme]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientClassificationType Udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;

                    (Udo as API.Core.UIUDOBean).LoadFromForm(form);

                    // Before a delete, the document filled from the form decides through
                    // CanDelete. A false result shows its ErrorDescription and cancels the delete.
                    if (!Udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a delete no work is done.
        /// </summary>
        [extreeme]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion Delete

        #region Load

        /// <summary>
        /// Before a load no work is done.
        /// </summary>
        [extreeme]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and written straight back
        /// with LoadToForm. Errors are shown and registered but cancel nothing, since the load has
        /// already happened.
        /// </summary>
        [extreeme]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientClassificationType Udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    (Udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (Udo as API.Core.UIUDOBean).LoadToForm(form);

                    // Writing values back can leave the form in a changed mode. The form is reset
                    // to OK mode unless it is in view mode, which is left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion Load

        [extreeme]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only for forms whose FormTypeEx exactly matches this string. Any
            // other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
