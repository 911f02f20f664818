/*
 * Validates and refreshes ingredient-template forms around the add, update, delete and load steps
 * of the business-object data cycle, cancelling the step with SetBubbleEvent(false) and a
 * status-bar message when a check fails or throws. Each handler asks UdoFactoryClass for a
 * DORBEFEN_TIngredient document, fills it from the form with LoadFromForm, and then runs a check
 * or writes the values back. The update pair is the only one that shares state:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reuses them. The add, delete and load handlers build a new local document
 * each time.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler ()
        {}

        /// <summary>
        /// Validates the template before the add reaches the database. The form stays frozen on
        /// success and is unfrozen in OnFormDataAddAfter; the failed-check and exception paths
        /// unfreeze it here.
        /// </summary>
        public override void OnFormDataAddBefore ( ref PBusinessObjectInfo businessObjectInfo )
        {
            // The field is set before the try, so the catch block can still unfreeze this form if
            // the factory or the load throws.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // This local tempUdo hides the field of the same name, so an add leaves no
                // document behind for later events.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TIngredient) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the template failed its check; ErrorDescription holds the
                // reason, and SetBubbleEvent(false) stops the add from going ahead.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch(System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unfreezes the form that a successful OnFormDataAddBefore left frozen, then redraws it.
        /// The catch rethrows the exception unchanged.
        /// </summary>
        public override void OnFormDataAddAfter ( ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo )
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch(System.Exception ex)
            { throw; }
        }

        /// <summary>
        /// Unlike the add path, this handler does not freeze the form. It writes both fields, and
        /// OnFormDataUpdateAfter reads them, so the after-handler needs this one to have run first
        /// on the same instance.
        /// </summary>
        public override void OnFormDataUpdateBefore ( ref PBusinessObjectInfo businessObjectInfo )
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TIngredient) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch(System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding the "Load" data source can fail, for example on a second update once
                    // it already exists. Any such failure is ignored so the reload below still
                    // runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (System.Exception) { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path, so a
                    // failed reload does not leave it frozen.
                    tempForm.Freeze(false);
                }
                catch(System.Exception ex)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // This is set only after the reload attempt, whether or not that attempt
                    // succeeded. A missing data source is ignored here as well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (System.Exception) { }
            }
            catch(System.Exception ex)
            { throw; }
        }

        public override void OnFormDataDeleteBefore ( ref PBusinessObjectInfo businessObjectInfo )
        {
            try
            {
                // This local hides the tempForm field. The finally block below unfreezes the form
                // in every outcome, including a failed CanDelete check.
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TIngredient) as IIngredientTemplate;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // This step goes through IUDOBean, while the other handlers cast to UIUDOBean.
                    // A false result cancels the delete and shows ErrorDescription.
                    if (!(tempUdo as IUDOBean).CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch(System.Exception ex)
            { throw; }
        }

        public override void OnFormDataLoadAfter ( ref PBusinessObjectInfo businessObjectInfo )
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // The document is read from the form and then written straight back to it, so
                    // the logic in LoadToForm runs on every record that is loaded.
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TIngredient) as IIngredientTemplate;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Switching to OK mode after the write-back means the form is not treated as
                    // edited. View mode is left as it is so a read-only form stays read-only.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch(System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch(System.Exception ex)
            { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IgdTmpl, the same name given in EnableEvent, are routed
            // to these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
