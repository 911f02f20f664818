/*
 * Handles data events for the ingredient classification type form, whose type is DORBEFEN_IgdClTp.
 * Before an add, update or delete, it creates a new business object from the factory, fills it
 * from the form and lets that object validate. If validation fails or throws, it shows an error on
 * the status bar and cancels the event. After a load, it rebuilds the object from the form and
 * writes it back. Update is split across two calls that share the fields tempForm and tempUdo, so
 * the before handler must run first.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory.UDO;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        #region Add
        /// <summary>
        /// Freezes the form while the object is read and validated; the outer finally unfreezes it
        /// even if the inner catch itself throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                try
                {
                    IIngredientClassificationType ingredientClassificationType = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (ingredientClassificationType as UIUDOBean).LoadFromForm(currentForm);
                    // A false result means the object rejected the add. Its ErrorDescription is
                    // shown, and the bubble event is set to false so the add does not go ahead.
                    if (!(ingredientClassificationType as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingredientClassificationType.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    // An unexpected exception is shown, registered with the exception handler and,
                    // like a failed validation, cancels the add.
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        #endregion

        #region Update
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter reuses this
                // form and object. If this method throws before assigning them, the after handler
                // uses whatever values the fields already held.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // When the object rejects the update, its ErrorDescription is shown and the event
                // is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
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
                // Any failure when adding the Load user data source is ignored, for example when
                // an earlier update of the same form already added it.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing happens in both the success and the catch branch, since this method
                // has no finally block.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Load is set to 1 after the write-back attempt, whether or not that attempt
                // succeeded. Errors here are swallowed as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }
        #endregion

        #region Delete
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                try
                {
                    IIngredientClassificationType ingredientClassificationType = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (ingredientClassificationType as UIUDOBean).LoadFromForm(currentForm);
                    // For delete, only the object's CanDelete check decides; there is no
                    // form-level before-delete call as there is for add and update.
                    if (!ingredientClassificationType.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingredientClassificationType.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
            }
            finally
            {
                // Unfreezes the form on every path, including when the delete has been cancelled.
                currentForm.Freeze(false);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        #endregion

        #region Load
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IIngredientClassificationType ingredientClassificationType = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (ingredientClassificationType as UIUDOBean).LoadFromForm(currentForm);
                (ingredientClassificationType as UIUDOBean).LoadToForm(currentForm);
                // A form in view mode keeps that mode. Any other mode becomes OK mode after the
                // object is written back, so the loaded record does not show as changed.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Load errors are reported but do not cancel anything, because this runs after the
                // load has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        #endregion

        #region Others
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals DORBEFEN_IgdClTp, the same id given
            // to EnableEvent, reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
        #endregion


    }
}
