/*
 * Handles the SAP Business One form data events (add, update, delete, load) for one form type and
 * routes each one through a business object. Every handler asks the factory for a fresh
 * IIngredientDailyValueMasterData and fills it from the form with LoadFromForm. The before-events
 * then validate and call SetBubbleEvent(false) to cancel the action when validation fails. The
 * after-events write the object's values back with LoadToForm. Errors are shown in the status bar
 * and passed to ExceptionHandler, and Freeze calls suspend redrawing while the form is being
 * changed.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using EnableEvent = CylaLia.Core.UI.Attributes.EnableEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    [Log]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before the record is added. Validation failure or any exception cancels the add
        /// through SetBubbleEvent(false), so nothing is written.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Redrawing is suspended before the object is built, and the finally block
                    // always releases it, even when validation throws.
                    tempForm.Freeze(true);
                    var tempUdo =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as
                            IIngredientDailyValueMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // LoadToFormBeforeAdd returns false when the object rejects the form data, and
                    // ErrorDescription then holds the reason shown to the user.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                            tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // An exception is treated like a failed validation: it is displayed,
                    // registered, and the add is cancelled rather than allowed to proceed.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, only the form's frozen state is released; no business object is
        /// built here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same validation flow as the add handler, but with the update check and error key. This
        /// handler never freezes the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    var tempForm = businessObjectInfo.CurrentForm;
                    var tempUdo =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as
                            IIngredientDailyValueMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the update has been saved and reloads the form from a new object.
        /// SetBubbleEvent is never called here, so errors are reported but nothing is cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Creates a one-character short-number user data source named "Load". Any
                    // exception from Add is ignored, such as when the source already exists from
                    // an earlier update on the same form, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }
                var tempUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as
                        IIngredientDailyValueMasterData;
                try
                {
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen in both the success and the catch path, because this
                    // block has no finally.
                    tempForm.Freeze(false);
                }
                catch (System.Exception exc)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                try
                {
                    // Sets the "Load" source to "1" after the reload attempt, whether or not the
                    // reload succeeded. Failures while setting it are ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as
                            IIngredientDailyValueMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // CanDelete decides whether the record may be removed. If it returns false,
                    // its ErrorDescription is shown and the delete is cancelled.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as
                            IIngredientDailyValueMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // LoadToForm writes values into the form, so the mode is reset to OK to show
                    // the loaded data as unchanged. A form in view mode is left in view mode.
                    if(tempForm.Mode!=BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the form type "DORBEFEN_IdgDV", the same string given to
        /// EnableEvent. This limits the handlers above to that form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
