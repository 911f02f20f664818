/*
 * Handles data events of the ingredient classification type form. Before add, update and delete,
 * it builds a fresh classification object from the form's contents and cancels the event with
 * SetBubbleEvent(false) when the object rejects it or anything throws. Update spans two events:
 * the before handler stores the form and object in the fields tempForm and tempUdo, and the after
 * handler reuses them to write the object back, so update-before must run first. After a load, the
 * same object round-trips the form data. Errors are shown on the status bar and registered with
 * ExceptionHandler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent  
    {
        public IngredientClassificationFormDataEventHandler()
        {
            
        }

        /// <summary>
        /// The form stays frozen while the object is read and validated, and the finally block
        /// unfreezes it on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form eventForm = businessObjectInfo.CurrentForm;
            try
            {
                eventForm.Freeze(true);
                // A new, empty document is created on each call, so validation depends only on
                // what LoadFromForm copies from the current form.
                IIngredientClassificationType ingClassType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)ingClassType).LoadFromForm(eventForm);
                if (!((UIUDOBean)ingClassType).LoadToFormBeforeAdd(eventForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        ingClassType.ErrorDescription);
                    // Setting bubble to false cancels the add, so the record is not saved.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                eventForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // reads the same form and object after the save. If this method throws before the
                // assignments, the after handler uses whatever the fields held before.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Exceptions from adding the Load source are swallowed, so an existing source
                    // of that name does not stop the reload below.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                { 
                }
                // The object loaded before the update writes its data back to the form. A failure
                // here is reported but not rethrown, and the form is unfrozen on both paths.
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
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
                    // Load is set to "1" only after LoadToForm has been attempted; failures here
                    // are ignored as well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
           
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form eventForm = businessObjectInfo.CurrentForm;
            try
            {
                eventForm.Freeze(true);
                IIngredientClassificationType ingClassType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)ingClassType).LoadFromForm(eventForm);

                // Unlike add and update, delete is checked only through CanDelete, and its
                // ErrorDescription is shown when it refuses.
                if (!ingClassType.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingClassType.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                eventForm.Freeze(false);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form eventForm = businessObjectInfo.CurrentForm;
            try
            {
                eventForm.Freeze(true);

                var customerBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                ((UIUDOBean)customerBean).LoadFromForm(eventForm);
                ((UIUDOBean)customerBean).LoadToForm(eventForm);

                // Any mode other than view, such as add or update, becomes OK mode after the load,
                // while view mode is left unchanged.
                if (eventForm.Mode != BoFormMode.fm_VIEW_MODE) eventForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are reported, but the event is not cancelled because nothing here
                // calls SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                eventForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly equals this string, compared case-sensitively,
            // are handled; it is the same value given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
