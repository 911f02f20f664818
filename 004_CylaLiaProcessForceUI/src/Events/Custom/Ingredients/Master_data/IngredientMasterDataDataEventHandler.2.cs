/*
 * Handles data events for forms of type DORBEFEN_IgdMasterData by building an ingredient master
 * data document from the factory, filling it from the form, and letting it validate or refill the
 * form. Before add, update and delete, a failed check or any exception shows a status bar error,
 * registers the exception and cancels the event with SetBubbleEvent(false). Update is split across
 * two calls: the before handler stores the form and document in tempForm and tempUdo and leaves
 * the form frozen when the check passes, and the after handler refills the form from that same
 * document and unfreezes it. The load handlers set the form's Load user data source and re-render
 * the loaded record.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    internal class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        #region Handlers

        /// <summary>
        /// Builds a fresh document from the form contents and lets LoadToFormBeforeAdd decide
        /// whether the add may go on; a false result or an exception cancels the add, and the
        /// finally block unfreezes the form in every case.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientMasterData) as IIngredientMasterData;
                ((UIUDOBean)igd).LoadFromForm(form);
                if (!((UIUDOBean)igd).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)igd).ErrorDescription);
                    // Cancelling here stops the record from being added.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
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
        /// Unlike add and delete there is no finally block here, so on success the form stays
        /// frozen until OnFormDataUpdateAfter unfreezes it; only the failure paths unfreeze it in
        /// this method.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields so that OnFormDataUpdateAfter reuses the same form and document
                // after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientMasterData) as IIngredientMasterData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when the Load data source does not exist yet, so the catch creates
                // it as a short number of size 5 and then sets the value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Releases the freeze left in place by OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }
        /// <summary>
        /// Delete only asks the document loaded from the form whether CanDelete allows it; the form
        /// is not refilled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientMasterData) as IIngredientMasterData;
                ((UIUDOBean)igd).LoadFromForm(form);
                if (!((IUDOBean)igd).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)igd).ErrorDescription);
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientMasterData) as IIngredientMasterData;
                ((UIUDOBean)igd).LoadFromForm(form);
                ((UIUDOBean)igd).LoadToForm(form);
                // After the record is re-rendered, any mode other than view is set to OK mode, so
                // the freshly loaded record does not show as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are shown and registered, but the event is not cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns false for any other form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs first, then Load is reset to 0, creating the data source on
            // first use in the same way as OnFormDataUpdateAfter.
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }

        }
    }
}
