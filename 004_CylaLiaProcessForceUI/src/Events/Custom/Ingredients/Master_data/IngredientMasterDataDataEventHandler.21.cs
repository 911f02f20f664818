/*
 * Handles data events for forms of type DORBEFEN_IgdMasterData. Before an add, update or delete,
 * it builds an ingredient master data object from the form's current values and asks it to
 * validate. If validation fails or throws, it shows a status-bar message and cancels the event
 * with SetBubbleEvent(false). After a load or update, it writes the object's values back into the
 * form. The update pair shares tempForm and tempUdo: the before handler fills them and leaves the
 * form frozen on success, and the after handler reuses that object and thaws the form, so the two
 * must run in that order.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    internal partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        #region Data Events

        /// <summary>
        /// Builds a fresh object from the form and lets LoadToFormBeforeAdd check it, blocking the
        /// add when that returns false. Freezing limits redraws while the form is read and written,
        /// and the finally block thaws it on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData ingredientMasterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                        IIngredientMasterData;
                ((UIUDOBean)ingredientMasterData).LoadFromForm(form);
                if (!((UIUDOBean)ingredientMasterData).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        ingredientMasterData.ErrorDescription);
                    // A false bubble flag stops the add from going further, so the record is not
                    // saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                    ex.Message);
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
        /// Unlike add and delete, there is no finally here. On success the form stays frozen and
        /// tempUdo is kept so OnFormDataUpdateAfter can reuse the validated object; only the
        /// failure paths thaw the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because the after-update handler reads them
                // instead of building its own object.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                        IIngredientMasterData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by the update-before call for the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when the form has no "Load" data source, so the catch adds it as a
                // short number of size 5 and then sets the same value "4".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Thaws the form that OnFormDataUpdateBefore left frozen after a successful
                // validation.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Only reads the form and asks CanDelete, so nothing is written back. A false result or an
        /// exception cancels the delete, and the finally block always thaws the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData ingredientMasterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                        IIngredientMasterData;
                ((UIUDOBean)ingredientMasterData).LoadFromForm(form);
                if (!ingredientMasterData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        ingredientMasterData.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                    ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the object from the just-loaded form and writes it back, so the form shows the
        /// object's view of the record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData ingredientMasterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                        IIngredientMasterData;
                ((UIUDOBean)ingredientMasterData).LoadFromForm(form);
                ((UIUDOBean)ingredientMasterData).LoadToForm(form);
                // Writing values back can mark the form as changed. Setting OK mode marks the
                // loaded record as unchanged, while view mode is left alone so a read-only form
                // stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Errors here only report and log; unlike the before handlers there is no event to
                // cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                    ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion
        /// <summary>
        /// Only events whose form type matches the id in the EnableEvent attribute are handled;
        /// events from every other form are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        /// <summary>
        /// Runs the base handler first, then resets "Load" to "0" before the record loads, creating
        /// the data source the same way as after an update if the form lacks it.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);

            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
    }
}
