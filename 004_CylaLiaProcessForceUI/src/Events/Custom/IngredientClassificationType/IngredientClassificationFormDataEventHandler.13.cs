/*
 * Validates Ingredient Classification Type records in the SAP Business One form before add, update
 * and delete, and reloads the form after update and load. Each handler builds a fresh document
 * object from the factory and copies the form's current values into it with LoadFromForm. A
 * before-handler that finds the document invalid, or hits an exception, shows an error on the
 * status bar and calls SetBubbleEvent(false) to cancel the action. The update pair shares the
 * tempForm and tempUdo members: OnFormDataUpdateBefore sets them and OnFormDataUpdateAfter reuses
 * them, so the after-handler relies on the before-handler having run first.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// The constructor is excluded from PostSharp logging.
        /// </summary>
        [Log(AttributeExclude = true)]
        public IngredientClassificationFormDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false; the form stays frozen while the
        /// document is built and is unfrozen in finally on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType tempUdo = null;
            try
            {
                tempForm.Freeze(true);
                // The document is created with an empty key, then filled from the form, so
                // validation sees the values the user entered.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientCF) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        
        }
        
        /// <summary>
        /// Unlike the other before-handlers, this stores the form and document in members rather
        /// than locals, because OnFormDataUpdateAfter pushes the same document back onto the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientCF) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeUpdate returning false cancels the update and shows the
                // document's ErrorDescription.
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
        /// Uses tempForm and tempUdo as left by OnFormDataUpdateBefore; if that handler failed
        /// before assigning them, the errors below are caught.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a "Load" user data source; any failure here is ignored so that the reload
                // below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes in both the success and the error branch, since there is no finally
                // block here.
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
                // Sets the "Load" flag to "1" after the reload; failures are ignored as above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }
        
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientCF) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Deletion is cancelled when CanDelete returns false, and the document's
                // ErrorDescription is shown.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        
        }
        
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        
        }
        
        /// <summary>
        /// Rebuilds the form from its own data by copying values into a new document and back
        /// again, all inside one freeze.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientCF) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // A form in view mode keeps that mode; any other mode is set to OK mode after the
                // reload.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load error is only reported; there is no SetBubbleEvent call here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }     
        }

        /// <summary>
        /// Claims only events from forms whose FormTypeEx equals "DORBEFEN_IgdClTp", the same
        /// identifier given to EnableEvent on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
