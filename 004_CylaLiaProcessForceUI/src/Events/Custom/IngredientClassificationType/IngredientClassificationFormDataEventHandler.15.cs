/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_IgdClTp. Each handler gets
 * an ingredient classification type object from the factory, fills it from the form, and lets it
 * validate or rewrite the form. Before add, update and delete, a failed check or any exception
 * shows a status bar error and passes false to SetBubbleEvent; exceptions are also registered.
 * After a load, the object reloads the form and the form's mode is reset. The fields tempForm and
 * tempUdo carry the form and object from OnFormDataUpdateBefore to OnFormDataUpdateAfter, so the
 * after handler depends on the before handler having run for the same update.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while the object reads it and runs LoadToFormBeforeAdd; a false result
        /// shows the object's ErrorDescription. The finally block unfreezes the form on every path,
        /// including thrown exceptions.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;
            API.Documents.Ingredients.IIngredientClassificationType udo;
            try
            {
                form.Freeze(true);
                // If the factory result is not an IIngredientClassificationType, the as cast
                // yields null and the next call throws NullReferenceException, which the catch
                // below reports as an add error.
                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form; it stores the
        /// form and object in fields so OnFormDataUpdateAfter can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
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
        /// Uses three separate try blocks so that a failure in one step does not skip the later
        /// steps.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A failure to add the Load data source is ignored, so the reload below still
                // runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The unfreeze appears in both the try and the catch so the form is released
                // whether or not the reload throws. Errors here are only shown and registered;
                // SetBubbleEvent is not called after the update.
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
                // Sets Load to "1" only after the reload attempt; any failure to set it is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Checks the object's CanDelete rather than a form-loading call; a false result shows
        /// ErrorDescription and passes false to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                API.Documents.Ingredients.IIngredientClassificationType udo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                ((API.Core.UIUDOBean)udo).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
        /// Reloads the form from an object built from that same form, inside a freeze that the
        /// finally block releases.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                API.Documents.Ingredients.IIngredientClassificationType udo = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                ((API.Core.UIUDOBean)udo).LoadToForm(form);

                // View mode is left unchanged; every other mode becomes OK mode after the reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// This filter means only forms of type "DORBEFEN_IgdClTp" reach the handlers above. Any other
        /// form type returns false and is skipped.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = false;
            result = (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp");
            return result;
        }
    }
}
