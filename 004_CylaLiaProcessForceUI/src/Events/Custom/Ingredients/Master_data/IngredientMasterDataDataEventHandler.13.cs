/*
 * Validates ingredient master data on the SAP Business One form of type "DORBEFEN_IgdMasterData"
 * before an add, update or delete, and refreshes that form after a record loads. Each handler
 * takes the event's current form, freezes it, gets an ingredient document from the UDO factory,
 * fills it from the form with LoadFromForm, and then asks it to check the data or write it back.
 * The form is unfrozen in a finally block. A failed check or an exception shows a status bar
 * error, and in the before events SetBubbleEvent(false) cancels the pending operation. Nothing is
 * stored between events.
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
    /// <summary>
    /// HandleEvent compares FormTypeEx with this same string, so renaming the form type means
    /// changing both places.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraw while the document reads many fields, and the finally
                    // block unfreezes the form even when the check throws.
                    tempForm.Freeze(true);
                    var tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PF_INGREDIENT) as IIngredientMasterData;
                    // The document must be filled from the form before it is checked, because the
                    // check works only on the loaded values.
                    tempUdo.LoadFromForm(tempForm);
                    // A false result means the document rejected the add, and its ErrorDescription
                    // gives the reason shown to the user.
                    if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // Turning off bubbling in a before event stops SAP from carrying out the
                        // add.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // The error is logged with the exception as well as being shown, so the
                    // details remain after the status bar message is gone.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                // The bare throw keeps the original stack trace. This catch only sees errors from
                // reading CurrentForm or from the Freeze(false) call in the finally block.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add, so this try only rethrows.
        /// </summary>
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
        /// Follows the same steps as the add check, but calls LoadToFormBeforeUpdate and uses the
        /// update error message key.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PF_INGREDIENT) as IIngredientMasterData;
                    tempUdo.LoadFromForm(tempForm);
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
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
        /// No work is done after an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PF_INGREDIENT) as IIngredientMasterData;
                    tempUdo.LoadFromForm(tempForm);
                    // CanDelete decides from the loaded values, and a false result cancels the
                    // delete and shows the reason.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After SAP loads a record, the document reads it from the form and writes its values back
        /// through LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PF_INGREDIENT) as IIngredientMasterData;
                    tempUdo.LoadFromForm(tempForm);
                    tempUdo.LoadToForm(tempForm);
                    // Writing fields can switch the form into update mode, so OK mode is set again
                    // to show the record as unchanged. View mode is left as it is so a read-only
                    // form stays read-only.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // The load has already happened, so bubbling is not turned off and only the
                    // error is reported.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// Returns false for every other form type, so only this form reaches the handlers above.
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
                base.OnFormDataLoadBefore(ref businessObjectInfo);
                try
                {
                    // Resets the "Load" user data source to "0" before each load.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    // Item throws when "Load" does not exist yet, so the first load on a form adds
                    // it as a short number of size 5 and then sets it.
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
