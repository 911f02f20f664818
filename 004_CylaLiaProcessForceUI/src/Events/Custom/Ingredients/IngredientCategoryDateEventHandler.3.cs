/*
 * Hooks the business-object add, update, delete and load events of the form whose FormTypeEx is
 * "DORBEFEN_IdgCategory", and runs each through an ingredient-category document from the UDO
 * factory. Each handler fills the document from the form with LoadFromForm, then validates, checks
 * or writes back to the form. Add and delete are cancelled with SetBubbleEvent(false) when the
 * document's check fails or throws, and the error is shown in the status bar. Update is split
 * across two events that share tempForm and tempUdo, so OnFormDataUpdateAfter relies on
 * OnFormDataUpdateBefore having run first for the same form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Ingredients;

    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
            : base()
        {
        }
        /// <summary>
        /// Runs before an add is saved; the early returns still pass through finally, so the form
        /// is unfrozen on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var F = businessObjectInfo.CurrentForm;
            try
            {
                F.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(F);
                // A false result cancels the add by stopping the event from bubbling, and the
                // document's ErrorDescription is shown as the reason.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(F))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                F.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because OnFormDataUpdateAfter reloads this
                // same form from this same document after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike add and delete, there is no return here, but nothing follows in the
                // method, so the effect is the same.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Has no try around the whole body, so it depends on tempForm and tempUdo being set by the
        /// preceding update-before event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" user data source is ignored, so the reload
                // below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Both the success and the failure path unfreeze the form.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try 
            {
                // The flag is set to "1" only after LoadToForm has run, and a failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch(Exception)
            {
            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var F = businessObjectInfo.CurrentForm;
            try
            {
                F.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(F);
                // Deletion goes ahead only when the document, filled from the form, reports it can
                // be deleted.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                F.Freeze(false);
            }
        }
        /// <summary>
        /// Runs after a record is loaded into the form, filling a document from the form and
        /// writing it back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var F = businessObjectInfo.CurrentForm;
            try
            {
                F.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(F);
                (udo as UIUDOBean).LoadToForm(F);
                // After the write-back the form is set to OK mode, but a form in view mode is left
                // in view mode.
                if (F.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    F.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                F.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to the same form type that is named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
