/*
 * Runs validation and reloading for the ingredient master data form, reacting to its add, update,
 * delete and load data events. Each handler builds a fresh ingredient document from the factory,
 * fills it from the form with LoadFromForm, and then either checks it or writes values back with
 * LoadToForm. A failed check shows a status bar message and calls SetBubbleEvent(false) to cancel
 * the operation. The update pair shares the tempForm and tempUdo fields: OnFormDataUpdateBefore
 * sets them and OnFormDataUpdateAfter reads them, so the before handler must run first. A "Load"
 * user data source is set to "0" before a load and to "4" after an update.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Keeps the add from going ahead unless the ingredient document built from the current
        /// form values passes LoadToFormBeforeAdd.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // A false result means the document refused the add, and ErrorDescription
                    // holds the reason shown to the user before SetBubbleEvent(false) cancels it.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                    // The finally block still runs after this return, so the form is unfrozen on
                    // success, on rejection and on exception alike.
                    return;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);

                    // An exception also cancels the add, after its message is shown and
                    // registered.
                    base.SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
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
        /// Assigns the shared tempForm and tempUdo fields instead of locals, because
        /// OnFormDataUpdateAfter goes on using the same form and document.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                        // The freeze is released only when the update is rejected here or below;
                        // on success the form stays frozen until OnFormDataUpdateAfter unfreezes
                        // it.
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    base.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Relies on tempForm and tempUdo as OnFormDataUpdateBefore left them, so it only works
        /// after that handler has run for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Item throws when no "Load" data source exists yet; the catch then adds it as
                    // a short number of size 5 and sets the same value.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                // Writes the document loaded before the update back onto the form, then releases
                // the freeze left in place by OnFormDataUpdateBefore.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    // The form is unfrozen before the error is shown, so a failed reload does not
                    // leave it frozen.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Cancels a delete when CanDelete on the document built from the form returns false,
        /// showing its ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    base.SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// After the record loads, it is read from the form and written straight back through
        /// LoadToForm, with the form frozen so the changes appear at once.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Any mode other than view mode is switched to OK mode, so the freshly loaded
                    // record shows as unchanged; view mode is kept.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Limits these handlers to events whose form type is exactly "DORBEFEN_IgdMasterData"; the
        /// match is case-sensitive.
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
                // The base handler runs before the "Load" flag is reset.
                base.OnFormDataLoadBefore(ref businessObjectInfo);
                try
                {
                    // Resets the flag to "0" before each load, creating the data source on first
                    // use in the same way as after an update.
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
