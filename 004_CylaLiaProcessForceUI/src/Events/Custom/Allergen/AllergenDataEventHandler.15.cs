/*
 * Checks the allergen form against its document object and syncs the two during add, update,
 * delete and load events for the DORBEFEN_Allergen form type. Each handler gets a new IAllergen
 * from the factory and fills it from the form with LoadFromForm. It then either has the object
 * check the data or writes the object back with LoadToForm. Failures show a status bar message and
 * are registered with ExceptionHandler, and in before-events they also call SetBubbleEvent(false)
 * to stop the action. The update handlers share the tempForm and tempUdo fields, so
 * OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run first.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.App.Events.Custom.Allergen;
using CylaLia.Core2;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        #region Core Events
        public AllergenDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the form's data is added; the add is stopped when the object built from the
        /// form fails LoadToFormBeforeAdd.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the object reads it and writes to
                // it; the finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                // An empty key is passed to the factory here, and the object it returns is then
                // filled from the current form contents.
                IAllergen addAllergen = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otProcessForgeAllergen) as IAllergen;
                (addAllergen as UIUDOBean).LoadFromForm(form);

                // A false result means the data was rejected, and the object's ErrorDescription
                // holds the reason shown to the user.
                if (!(addAllergen as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", addAllergen.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // Any exception also stops the add, so a failure during the check never lets the
                // data go through as if it had passed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// Unlike the add handler, this one keeps the form and the object in fields instead of
        /// locals, because OnFormDataUpdateAfter reuses them once the update has been written.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otProcessForgeAllergen) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", 
                        tempUdo.ErrorDescription);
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
        /// Writes the object prepared in OnFormDataUpdateBefore back to the form, so it relies on
        /// tempForm and tempUdo still holding that update's values.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a short-number user data source named Load; any error from Add, for
                    // example when an earlier update already created it, is swallowed so the
                    // reload still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path, since this
                    // method has no finally block.
                    tempForm.Freeze(false);
                } catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Load is set to 1 only after the reload attempt, and any failure to find or
                    // set it is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs before deletion and asks the object built from the form whether it may be deleted;
        /// a false answer stops the delete and shows the object's error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen deletingAllergen = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otProcessForgeAllergen) as IAllergen;
                (deletingAllergen as UIUDOBean).LoadFromForm(form);
                if (!deletingAllergen.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", deletingAllergen.ErrorDescription);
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

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Fires after a record has been read into the form; the object is filled from the form and
        /// written straight back to it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen loadingAllergen = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otProcessForgeAllergen) as IAllergen;
                (loadingAllergen as UIUDOBean).LoadFromForm(form);
                (loadingAllergen as UIUDOBean).LoadToForm(form);
                // Writing values can leave the form marked as edited, so it is reset to OK mode,
                // while a form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
               
            }
            catch (Exception ex)
            {
                // Load errors are only reported here, with no call to SetBubbleEvent, since the
                // data has already been read.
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
            // Only events for the "DORBEFEN_Allergen" form type reach this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
        #endregion
    }
}
