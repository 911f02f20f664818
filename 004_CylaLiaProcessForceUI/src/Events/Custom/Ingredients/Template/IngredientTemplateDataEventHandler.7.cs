/*
 * Checks and syncs the ingredient template form's data through SAP Business One form data events,
 * building a fresh template object from the factory in each handler. Before add and update, the
 * form's values are loaded into that object and LoadToUDOBeforeSave decides whether the save may
 * go on. A false result or any exception shows a status bar error and cancels the event with
 * SetBubbleEvent(false). Before delete, CanDelete gates the removal the same way. After load and
 * after update, the object is filled from the form and written back with LoadToForm.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    /// <summary>
    /// Registers the handler for IngredientTemplate.CN, the same value HandleEvent compares against
    /// the form type.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent(IngredientTemplate.CN)]
    internal class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Methodss

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // On success the form stays frozen here; OnFormDataAddAfter releases it once the
                // add has run.
                tempForm.Freeze(true);
                IIngredientTemplate tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_IngredientTemplate) as IIngredientTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the add, so no after-add event follows; the form is
                // unfrozen here instead.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToUDOBeforeSave(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions take the same path as a failed check: show the message, log it,
                // cancel the add and unfreeze.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);

            try
            {
                // Ends the freeze begun in OnFormDataAddBefore and redraws the form; any error
                // here is swallowed.
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike the add handler, this one never freezes the form, so the failure paths have
        /// nothing to unfreeze.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                IIngredientTemplate tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_IngredientTemplate) as IIngredientTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToUDOBeforeSave(tempForm))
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Sets a user data source named Load to "1" while the form is refilled and to "2"
                // afterward. Any error from adding or setting it is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).Value = "1";
            }
            catch (Exception)
            {
            }
            // Rebuilds the object from the saved form values, then LoadToForm writes its data back
            // onto the form. An exception at this step is not caught.
            IIngredientTemplate tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_IngredientTemplate) as IIngredientTemplate;
            (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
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
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The form is frozen while the object is built and checked; the finally block unfreezes it
        /// on every path, including a cancelled delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientTemplate tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_IngredientTemplate) as IIngredientTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // Any object for which CanDelete returns false blocks the delete and shows its
                // ErrorDescription.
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

        /// <summary>
        /// Runs after a record is loaded, filling the form from a fresh object so related display
        /// values are set, all while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientTemplate tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_IngredientTemplate) as IIngredientTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // After LoadToForm writes values, the form is set to OK mode. A form in view mode
                // keeps that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx equals IngredientTemplate.CN are handled; all others return
        /// false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == IngredientTemplate.CN;
        }

        #endregion Methodss
    }
}
