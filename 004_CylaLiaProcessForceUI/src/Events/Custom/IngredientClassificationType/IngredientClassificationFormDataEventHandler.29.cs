/*
 * Runs the add, update, delete and load events of one ingredient classification type form through
 * a business object that is created blank, filled from the form and checked. The add, update and
 * delete before-handlers can veto the action, and the load-after handler writes the object back to
 * the form. Update is split across two events: OnFormDataUpdateBefore stores the form and the
 * filled object in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them. Every
 * handler that freezes the form also unfreezes it in a finally block.
 */
using System;
using PostSharp.Patterns.Diagnostics;


using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Handles data events only for forms whose FormTypeEx is "DORBEFEN_IgdClTp" (see
        /// HandleEvent); each before-handler rebuilds the record from the form and vetoes the
        /// action through SetBubbleEvent(false) when a check fails.
        /// </summary>
        public IngredientClassificationFormDataEventHandler() {}
        /// <summary>
        /// Builds a blank classification type from the factory, copies the form's values into it
        /// and lets LoadToFormBeforeAdd decide whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientClassificationType retObj = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfoit_IngredientClassificationType) as IIngredientClassificationType);
                    (retObj as UIUDOBean).LoadFromForm(form);
                    // A false result means the check failed, so the error description from the
                    // object is shown and the add is stopped.
                    if (!(retObj as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", retObj.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    // An exception during loading or checking also stops the add, so a failed
                    // check can never let the record through silently.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unfreezing in finally keeps the form usable even when loading throws;
                    // without it the form would stay frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
             
        }

        /// <summary>
        /// The form and object are stored in fields, not locals, because OnFormDataUpdateAfter
        /// needs the same object to refresh the form once the update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add and delete handlers, this handler does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pfoit_IngredientClassificationType) as IIngredientClassificationType);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
                return;
            }
        }
        /// <summary>
        /// Relies on tempForm and tempUdo having been set by OnFormDataUpdateBefore for the same
        /// update. If they were never set, the first uses throw and the outer catch rethrows.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" user data source with size 1. The empty catch ignores any
                // failure, such as the source already existing from an earlier update.
                try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); }
                catch (Exception exc) { }

                // Writes the object loaded before the update back onto the form. A failure is
                // reported and logged, but it does not stop the event.
                try
                {

                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    tempForm.Freeze(false);

                }
                catch (Exception exc)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }

                // Sets the "Load" flag to "1" only after the write-back has been attempted, and
                // ignores any error in doing so.
                try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }

                catch (Exception exc) { }

            }
            catch (Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// Vetoes the delete when CanDelete on the object filled from the form returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // This local tempUdo hides the field of the same name, so a delete does not
                    // disturb the object kept for an update.
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfoit_IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!(tempUdo as IUDOBean).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (tempUdo as IUDOBean).ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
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
            catch (Exception exception)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        /// <summary>
        /// Reads the loaded record from the form into a new object and writes it back, so
        /// LoadToForm can fill in whatever it derives from the object.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IIngredientClassificationType classType = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pfoit_IngredientClassificationType) as IIngredientClassificationType;
                    (classType as UIUDOBean).LoadFromForm(form);
                    (classType as UIUDOBean).LoadToForm(form);

                    // Writing values back can leave the form in another mode, so it is reset to OK
                    // mode and the freshly loaded record opens as unchanged. View mode is kept.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
            
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so any other spelling of the form
                // type is not handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
            }
            catch (Exception exception)
            {
                throw;
            }
        }

       
    }
}
