/*
 * Handles form data events for the ingredient master data form. Each handler copies the form's
 * contents into a new ingredient master data UDO and lets that object decide whether an add,
 * update or delete goes ahead; a refusal or an exception shows a status bar error and cancels the
 * event with SetBubbleEvent(false). Updates are split across two events. The Before handler keeps
 * the form and UDO in tempForm and tempUdo and leaves the form frozen, and the After handler
 * writes the UDO back and unfreezes it, so the two must run in that order. A "Load" user data
 * source is set to "0" before a load and to "4" after an update.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public IngredientMasterDataDataEventHandler()
        {
        }
        #region BeforeFormData

        /// <summary>
        /// LoadToFormBeforeAdd returns false when the UDO rejects the form data, and
        /// ErrorDescription then holds the message shown. The finally block unfreezes the form on
        /// every path, including the early returns.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Udo_IngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Returning false to the bubble event stops the add from being carried out.
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                // The error is both shown to the user and registered with ExceptionHandler, and
                // the add is still cancelled, so an exception never lets the add proceed.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
                return;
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
        /// There is no finally block here, so on success the form stays frozen.
        /// OnFormDataUpdateAfter unfreezes it and reuses tempForm and tempUdo. Only the failure
        /// paths unfreeze the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Udo_IngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
                return;
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when the "Load" source does not exist yet. The catch then adds it as
                // a short number of size 5 before setting it.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            // LoadToForm writes the UDO's state back into the form, and the form is unfrozen on
            // both paths. Nothing here calls SetBubbleEvent, so a failure is only reported.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                return;
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// CanDelete decides whether the record may be removed. When it returns false,
        /// ErrorDescription is shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Udo_IngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the form data is passed through a fresh UDO, read with
        /// LoadFromForm and written back with LoadToForm, so the UDO can fill the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Udo_IngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Forces OK mode after the load, unless the form is in view mode, which is left
                // unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                return;
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion
        /// <summary>
        /// Limits handling to forms whose FormTypeEx equals the same type named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData");
        }

        /// <summary>
        /// Runs the base handling first, then resets "Load" to "0", creating the source on first
        /// use as OnFormDataUpdateAfter does.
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
