/*
 * Handles the SAP Business One form data events (add, update, delete and load) for forms of type
 * "DORBEFEN_IdgDV", working through an ingredient daily value master data object made by
 * UdoFactoryClass. Each handler creates a fresh object and fills it from the form with
 * LoadFromForm. It then calls either a check or a method that writes back to the form. A failed
 * check or an exception shows a status bar message, and before-events also call
 * SetBubbleEvent(false) to cancel the action. Update is split across two events that share the
 * tempForm and tempUdo fields, so the before handler must run first to set them for the after
 * handler. HandleEvent limits all of this to the one form type.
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

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent() : base()
        {
        }

        /// <summary>
        /// Runs before the add is committed. The form stays frozen while the object reads and
        /// checks its data, and the finally block unfreezes it whether the check passes, fails or
        /// throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form processForceForm = businessObjectInfo.CurrentForm;
                try
                {
                    processForceForm.Freeze(true);
                    IIngredientDailyValueMasterData UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIdgDV) as IIngredientDailyValueMasterData;
                    UDO.LoadFromForm(processForceForm);
                    // LoadToFormBeforeAdd returns false when the data may not be added.
                    // ErrorDescription then holds the reason shown to the user, and
                    // SetBubbleEvent(false) stops the add.
                    if (!UDO.LoadToFormBeforeAdd(processForceForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, after it is shown on the status bar and
                    // registered with ExceptionHandler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    processForceForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only unfreezes the form once the add has finished; no object is built here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These are stored in fields rather than locals so that OnFormDataUpdateAfter
                    // can reuse the same form and the same loaded object.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIdgDV) as IIngredientDailyValueMasterData;
                    tempUdo.LoadFromForm(tempForm);

                    // As with add, a false result cancels the update and the status bar shows
                    // ErrorDescription. Unlike add, this handler does not freeze the form.
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character user data source named "Load". The empty catch ignores
                    // any failure here, such as the source already existing from an earlier update
                    // of the same form, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    // Writes the object built in the before handler back into the form. The form
                    // is unfrozen on both the success path and the error path, and an error here
                    // is reported but cannot cancel the update, which has already happened.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets "Load" to "1" after the reload; any failure is ignored, as when the
                    // source was added.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The delete goes ahead only if CanDelete returns true. Otherwise, or on an exception, the
        /// reason is shown and SetBubbleEvent(false) cancels it, and the form is unfrozen in every
        /// case.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form processForceForm = businessObjectInfo.CurrentForm;
                try
                {
                    processForceForm.Freeze(true);
                    IIngredientDailyValueMasterData UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIdgDV) as IIngredientDailyValueMasterData;
                    UDO.LoadFromForm(processForceForm);

                    if (!UDO.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", UDO.ErrorDescription);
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
                    processForceForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the object reads the form and then writes its data back into
        /// the same form while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form processForceForm = businessObjectInfo.CurrentForm;
                try
                {
                    processForceForm.Freeze(true);
                    IIngredientDailyValueMasterData UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIdgDV) as IIngredientDailyValueMasterData;
                    UDO.LoadFromForm(processForceForm);
                    UDO.LoadToForm(processForceForm);
                    // View mode is left unchanged. Any other mode is set to OK mode, so the
                    // freshly loaded record is not treated as having unsaved changes.
                    if (processForceForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        processForceForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown and registered but cancel nothing, since this runs
                    // after the load.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    processForceForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restricts these handlers to forms of type "DORBEFEN_IdgDV"; other forms raising the same
        /// data events are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
