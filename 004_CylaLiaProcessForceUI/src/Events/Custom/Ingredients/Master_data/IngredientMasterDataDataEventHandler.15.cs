/*
 * Checks and syncs the ingredient master data form around the platform's data events. Before an
 * add, update or delete, it builds an IngredientMasterData UDO from the form's fields and cancels
 * the event with SetBubbleEvent(false) when the UDO rejects it. After a load or update, it writes
 * the UDO's data back into the form. Failures are shown on the status bar and registered with
 * ExceptionHandler. The update pair shares the form and UDO through class members, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first for the same save.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public IngredientMasterDataDataEventHandler() : base ()
        {
        }

        /// <summary>
        /// Start of form addition
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The inner try turns failures into a cancelled add. The outer catch only rethrows, so
            // an exception escaping the inner blocks, such as one from Freeze(false) in finally,
            // reaches the caller.
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing holds redraw while the UDO reads the form. The finally block
                    // releases it whether the add proceeds, is refused or throws.
                    tempForm.Freeze(true);
                    //create UDO object before add
                    var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientMasterData) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData;

                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // LoadFromForm copies the form's values into the UDO. LoadToFormBeforeAdd
                    // returns false when the add must not go ahead, leaving the reason in
                    // ErrorDescription.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // A false bubble flag stops the platform from carrying out the add.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                    // An exception while creating or loading the UDO also blocks the add, so
                    // nothing is saved after a failed read of the form.
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Start of form update
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These are class members, not locals, because OnFormDataUpdateAfter reuses
                    // this form and this UDO after the save.
                    tempForm = businessObjectInfo.CurrentForm;
                    // There is no finally here. The form is unfrozen in this method only when the
                    // update is refused or throws; on success it stays frozen until
                    // OnFormDataUpdateAfter calls Freeze(false).
                    tempForm.Freeze(true);
                    //create udo object before update
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientMasterData) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData;

                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // LoadToFormBeforeUpdate returns false to veto the update, with the reason in
                    // ErrorDescription.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After UPDATE has been completed.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //copy data after successful update
                try
                {
                    // Item throws when the form has no "Load" user data source. The catch then
                    // adds it as a short number of size 5 and sets the value to 4.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";

                }
                // The UDO kept from OnFormDataUpdateBefore, filled from the form before the save,
                // writes its data back into the form. Then the freeze left by the before handler
                // is released.
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // Errors here are only reported, with no SetBubbleEvent call. The form is
                    // unfrozen first so it does not stay frozen after a failed write-back.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before DELETE action.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    // The finally block releases this freeze whether the delete proceeds, is
                    // refused or throws.
                    tempForm.Freeze(true);
                    //create UDO object before Delete
                    var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientMasterData) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData;

                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // CanDelete judges from the data read off the form whether the record may be
                    // removed. A false result cancels the delete and shows ErrorDescription.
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
                    // An exception while building or checking the UDO also cancels the delete.
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles form load after
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    // The finally block unfreezes the form even when loading throws.
                    tempForm.Freeze(true);
                    //copy data after successful load
                    var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientMasterData) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientMasterData;

                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                    // After the UDO is filled from the freshly loaded form and writes itself
                    // straight back, any mode other than view mode is set to OK mode. View mode is
                    // left unchanged.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are reported and registered, but the event is not cancelled, so
                    // the record stays on the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This event is used to filter this event handler to only the 
        /// Business Object we are considering in this class.
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        /// <returns></returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only when FormTypeEx exactly equals, by ordinal case-sensitive
                // comparison, the form type also named in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The base handling runs first. Then the "Load" user data source is reset to 0 on
                // the current form before the record loads.
                base.OnFormDataLoadBefore(ref businessObjectInfo);
                try
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    // When Item throws because "Load" is absent, it is created as a short number
                    // of size 5 and then set to 0, as in OnFormDataUpdateAfter.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
