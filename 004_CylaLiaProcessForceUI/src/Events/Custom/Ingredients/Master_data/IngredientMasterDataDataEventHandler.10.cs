/*
 * Runs business-object data events for the ingredient master data form, each time building an
 * ingredient master data object from the factory, filling it from the form and letting it check or
 * rewrite the form. HandleEvent limits handling to forms whose FormTypeEx is
 * DORBEFEN_IgdMasterData. The before-add, before-update and before-delete handlers cancel the SAP
 * Business One action by setting BubbleEvent to false when the object reports a failure, and they
 * show its ErrorDescription on the status bar. An update spans two calls: OnFormDataUpdateBefore
 * stores the form and object in the tempForm and tempUdo members and leaves the form frozen on
 * success, and OnFormDataUpdateAfter reuses both, so the before handler must run first. A user
 * data source named Load is set to 0 before a load and to 4 after an update.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public IngredientMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the object reads it and runs LoadToFormBeforeAdd, and a false
        /// result or any exception cancels the add. The finally block unfreezes the form on every
        /// path, including cancellation.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // If the factory result is not of the cast type, the as casts yield null, and
                    // the next call throws into the catch below, which cancels the add.
                    IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    base.SetBubbleEvent(false);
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
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler puts the form and object into the tempForm and
        /// tempUdo members rather than locals, because OnFormDataUpdateAfter reads them after the
        /// save. On success the form stays frozen here. Only the failure paths unfreeze it, and
        /// OnFormDataUpdateAfter does so otherwise.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo from the last OnFormDataUpdateBefore call. It writes the
        /// form from the object built before the save instead of creating a new one.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when the form has no Load source yet, so the catch adds it as a
                // short number of size 5 and then sets it. Either way Load ends as 4.
                try
                {
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                // Freeze(false) sits in both the try and the catch, so the form unfreezes whether
                // LoadToForm succeeds or fails. Errors here are shown and registered but not
                // rethrown, and no BubbleEvent is set.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the object from the form and asks its CanDelete. A false result or an exception
        /// cancels the delete, and finally always unfreezes the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    base.SetBubbleEvent(false);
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
        /// After a record loads, the object is filled from the form and written straight back, so
        /// its LoadToForm decides what the form shows. Errors are shown and registered but not
        /// rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Any mode other than view mode becomes OK mode, and view mode is kept as it
                    // is.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// Returns true only for the exact form type DORBEFEN_IgdMasterData, because string
        /// equality here is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Calls the base handler first, then sets Load to 0. When the source is missing, it
        /// creates it the same way as OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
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
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
