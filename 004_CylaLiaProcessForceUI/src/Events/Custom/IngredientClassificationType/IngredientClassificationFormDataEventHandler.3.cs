/*
 * Handles the SAP Business One form data events for the "DORBEFEN_IgdClTp" form and passes each
 * event's data through a document of type DORBEFEN_IngredientClassificationType, which is built by
 * UdoFactoryClass. Before add, update and delete, the form's values are loaded into a new
 * document. That document either approves the data or fills ErrorDescription. A refusal or a
 * thrown exception shows a status bar error and calls SetBubbleEvent(false), which cancels the
 * operation. Update spans two calls that share the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form. After a load,
 * the document is rebuilt from the form and written back to it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new record is written. Returning without calling SetBubbleEvent(false)
        /// lets the add go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from repainting while the document reads and writes
                    // its items. The finally block unfreezes it on every path, including both
                    // early returns.
                    form.Freeze(true);
                    IIngredientClassificationType udo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IngredientClassificationType) as IIngredientClassificationType);
                    (udo as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd returns false when the document rejects the data. Its
                    // ErrorDescription is then shown as the reason for cancelling.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }                    
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    // The exception is shown to the user and also registered. The add is then
                    // cancelled instead of the exception being passed on.
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {                
                throw;
            }
        }       
        
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
            }
            catch (Exception ex)
            {                
                throw;
            }
        }
        
        /// <summary>
        /// Unlike add and delete, this handler does not call Freeze(true).
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and the document are stored in fields so that OnFormDataUpdateAfter
                    // can write this same document back into this same form.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IngredientClassificationType) as IIngredientClassificationType);
                    
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // A false result cancels the update and shows ErrorDescription. tempForm and
                    // tempUdo still hold the values from this attempt.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }

                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {                
                throw;
            }
        }        
        
        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a user data source named "Load" with type dt_SHORT_NUMBER and size 1.
                    // Any exception raised here is ignored, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception e1)
                {                   
                    
                }

                // Writes the document captured before the update back into the form. A failure is
                // shown and registered, but nothing is cancelled at this point.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // Sets "Load" to "1" after the reload has been attempted. Any failure here is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";    
                }
                catch (Exception e1)
                {                    

                }                

            }
            catch (Exception ex)
            {                
                throw;
            }
        }
        
        /// <summary>
        /// Runs before a record is removed. The document's CanDelete decides whether deletion may
        /// go ahead, and ErrorDescription supplies the message when it refuses.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // As in the add handler, the form stays frozen while the document reads it,
                    // and the finally block undoes this on every path.
                    form.Freeze(true);
                    IIngredientClassificationType udo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IngredientClassificationType) as IIngredientClassificationType);
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!udo.CanDelete())
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }                  
                }
                catch (Exception e)
                {                    
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message,true,e);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {                
                throw;
            }
        }        
        
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                
            }
            catch (Exception ex)
            {                
                throw;
            }
        }
        
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                
            }
            catch (Exception ex)
            {                
                throw;
            }
        }
        
        /// <summary>
        /// After a record is loaded, the form's values are read into a new document and written
        /// straight back with LoadToForm. This means whatever LoadToForm sets is applied to every
        /// loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientClassificationType udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    (udo as UIUDOBean).LoadFromForm(form);                    
                    (udo as UIUDOBean).LoadToForm(form);
                    // Any mode other than view mode is set to OK after the reload. View mode is
                    // left unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
            catch (Exception e)
            {                
                // A load error is shown and registered, but unlike add, update and delete, no
                // SetBubbleEvent(false) is called.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);                
                return;
            }
                finally
                {
                    // Unfreezes the form whether the reload succeeded, failed or returned early.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {                
                throw;
            }
        }
        
        /// <summary>
        /// Only forms of type "DORBEFEN_IgdClTp" are handled, matching the EnableEvent attribute;
        /// other forms get false and skip the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
            }
            catch (Exception ex)
            {                
                throw;
            }
        }
    }
}
