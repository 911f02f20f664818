/*
 * Validates Nutrient form data before it is added, updated or deleted, and refreshes the form
 * after an update or a load. Most handlers create a Nutrient document through UdoFactoryClass,
 * fill it from the current form with LoadFromForm, and then either have it check the data or write
 * it back with LoadToForm. When a check fails or an exception is thrown, the handler shows a
 * status bar error, registers the exception if there is one, and calls SetBubbleEvent(false).
 * OnFormDataUpdateBefore assigns tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so
 * the after handler relies on the before handler having run for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using FormAddonTools = CylaLia.Core.UI.Tools;
using CylaLiaExceptions = CylaLia.Core.Exceptions;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    
    partial class NutrientDataEventHandler : ApplicationDataEvent
    {
   

        public NutrientDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Builds a Nutrient document from the form and lets LoadToFormBeforeAdd decide whether the
        /// add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            INutrient tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form is frozen while the document reads from it and writes to it, and
                    // the finally block unfreezes it on every path, including the early return.
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // A false result stops the add and shows the document's own ErrorDescription
                    // instead of an exception message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        FormAddonTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception during validation also stops the add, so an add that could not
                    // be checked does not go through.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLiaExceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // The outer catch rethrows with the original stack, so failures outside the inner
                // block, such as reading CurrentForm, reach the caller.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are assigned to members rather than locals because OnFormDataUpdateAfter
                // reads the same form and document after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike the add path, this handler does not freeze the form and does not return
                // early, because nothing follows the check.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    FormAddonTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLiaExceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back to the form, so it needs that
        /// handler to have assigned tempForm and tempUdo first.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any error from Add is ignored, so the reload below still runs whether or not
                    // the source could be added.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success path and the error path because
                    // there is no finally block here.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLiaExceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // The "Load" value is set to "1" only after LoadToForm has run, and an error
                    // while setting it is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            INutrient tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // CanDelete decides whether the delete may proceed, and a false result stops
                    // it with the document's ErrorDescription.
                    if (!tempUdo.CanDelete())
                    {
                        FormAddonTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLiaExceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reloads the form after a record loads by reading its values into a new document and
        /// writing them back through LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    INutrient doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                    (doc as UIUDOBean).LoadFromForm(tempForm);
                    (doc as UIUDOBean).LoadToForm(tempForm);
                    // After the write-back the form is set to OK mode, but a form in view mode
                    // keeps that mode.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLiaExceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx is "DORBEFEN_Nutrient" are handled, the same
        /// form type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient");
        }

    }
}
