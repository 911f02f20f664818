/*
 * Handles data events for forms of type "DORBEFEN_IgdMasterData" by passing each add, update,
 * delete and load through an ingredient master data object built by UdoFactoryClass. Each handler
 * freezes the form and copies its values into that object with LoadFromForm. It then either
 * validates the object or writes its values back with LoadToForm. Failures appear on the status
 * bar and are registered with the exception handler, and in the before-events they cancel the
 * operation by setting the bubble flag to false. An update spans two calls that share the tempForm
 * and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// A fresh object is filled from the form, and LoadToFormBeforeAdd decides whether the add
        /// may go ahead. When it refuses, ErrorDescription gives the reason shown to the user.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form theForm = businessObjectInfo.CurrentForm;
                try
                {

                    // The form stays frozen while values are read and written. The finally block
                    // unfreezes it on every path, including exceptions.
                    theForm.Freeze(true);

                    IIngredientMasterData pfUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;

                    (pfUDO as UIUDOBean).LoadFromForm(theForm);


                    // A false result calls SetBubbleEvent(false), so the add is cancelled and
                    // nothing is saved.
                    if (!(pfUDO as UIUDOBean).LoadToFormBeforeAdd(theForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", pfUDO.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    theForm.Freeze(false);

                }
            }
            catch (Exception)
            {

                throw;
            }


        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler keeps the form and object in the tempForm and
        /// tempUdo fields rather than locals. OnFormDataUpdateAfter needs these same instances
        /// after the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // On success the form is left frozen here, and OnFormDataUpdateAfter unfreezes it.
                // Only a refusal or an exception unfreezes it in this method.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);

            }
            finally
            {

            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo as OnFormDataUpdateBefore left them, so it depends on that
        /// handler having run for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    // Item throws when the form has no "Load" user data source. The catch then
                    // adds one as a short number of size 5 and sets the value again.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {

                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }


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
                finally
                {


                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form theForm = businessObjectInfo.CurrentForm;
                try
                {


                    theForm.Freeze(true);

                    IIngredientMasterData pfUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;

                    (pfUDO as UIUDOBean).LoadFromForm(theForm);


                    // CanDelete checks the object filled from the form. When it returns false, the
                    // bubble flag set to false cancels the delete and ErrorDescription is shown.
                    if (!pfUDO.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", pfUDO.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    theForm.Freeze(false);

                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object is filled from the form and then written straight back
        /// with LoadToForm, so any values it sets on the form appear along with the loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientMasterData pfUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;

                    (pfUDO as UIUDOBean).LoadFromForm(form);
                    (pfUDO as UIUDOBean).LoadToForm(form);
                    // After writing the loaded values back, the form returns to OK mode unless it
                    // is in view mode, which is kept as is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);

                }
            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Only forms whose FormTypeEx equals "DORBEFEN_IgdMasterData" are handled, the same id
        /// given to EnableEvent on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
            }
            catch (Exception)
            {

                throw;
            }

        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The base handler runs first. Then "Load" is reset to "0", using the same
                // create-if-missing pattern as OnFormDataUpdateAfter, which sets it to "4".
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
            catch (Exception)
            {

                throw;
            }
        }


    }
}
