/*
 * Handles the add, update, delete and load data events of the ingredient master data form, each
 * time getting an ingredient master data document from the factory and filling it from the form so
 * the document can check or reload it. The before-events cancel the action with
 * SetBubbleEvent(false) and show a status bar error when the document refuses or an exception is
 * thrown. Update spans two events: OnFormDataUpdateBefore stores the form and document in the
 * shared fields tempForm and tempUdo, and OnFormDataUpdateAfter uses them to refill and unfreeze
 * the form. A "Load" user data source is set to "0" before a load and "4" after an update, and is
 * created the first time it is needed.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;



namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        #region Event

        /// <summary>
        /// Checks a new record before it is added: the document is filled from the form and
        /// LoadToFormBeforeAdd decides whether the add may go on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IIngredientMasterData _udo;
                _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                (_udo as API.Core.UIUDOBean).LoadFromForm(_form);

                // A false result cancels the add and shows the document's ErrorDescription instead
                // of an exception message.
                if (!(_udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(_form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", _udo.ErrorDescription);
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
                // Runs on success, refusal and exception alike, so the form is never left frozen
                // by this handler.
                _form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field, not a local, because OnFormDataUpdateAfter reads this form and
                // tempUdo later.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // Unfreezing happens only on refusal; when the check passes the form stays
                    // frozen until OnFormDataUpdateAfter unfreezes it.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // Same cleanup as a refusal, but the exception is also registered with
                // ExceptionHandler.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when no "Load" data source exists yet, so the catch creates it as a
                // short number of length 5 and then sets the value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Ends the freeze that OnFormDataUpdateBefore left on after a successful check.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);

                IIngredientMasterData _udo;

                _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                (_udo as API.Core.UIUDOBean).LoadFromForm(_form);
                // CanDelete on the filled document decides; false cancels the delete and shows its
                // ErrorDescription.
                if (!_udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", _udo.ErrorDescription);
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
                _form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IIngredientMasterData _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                (_udo as API.Core.UIUDOBean).LoadFromForm(_form);
                (_udo as API.Core.UIUDOBean).LoadToForm(_form);
                // A form in view mode keeps that mode; any other mode is set to OK mode after the
                // document refills the form.
                if (_form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    _form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown and registered, but unlike the before-events nothing is
                // cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly "DORBEFEN_IgdMasterData" are
            // handled, the same id passed to EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs before "Load" is reset to "0".
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                // Uses the same create-on-missing pattern as OnFormDataUpdateAfter, here with the
                // value "0".
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        #endregion
    }
}
