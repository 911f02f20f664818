/*
 * Handles data events for forms whose type is "DORBEFEN_IgdTmpl" by creating an ingredient
 * template document from the factory and copying values between that document and the form. The
 * add, update and delete "before" handlers ask the document to validate. If validation fails or
 * throws, they show a status bar error and call SetBubbleEvent(false) to cancel the action. An
 * update spans two calls: OnFormDataUpdateBefore stores the form and document in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reads them back, so it depends on the before handler having
 * run first for the same form. An add freezes the form in the before handler and releases it in
 * the after handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    /// <summary>
    /// The same string is compared in HandleEvent, so the two must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new record through the document and cancels the add when the document
        /// rejects it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // On success the form stays frozen past this method and is released in
                    // OnFormDataAddAfter. Each failure path releases it here.
                    tempForm.Freeze(true);
                    var udo =
                      UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPT) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(tempForm);
                    // Any result other than true, including false, cancels the add and shows the
                    // document's ErrorDescription.
                    if ((udo as UIUDOBean).LoadToFormBeforeAdd(tempForm) != true)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Releases the freeze taken in OnFormDataAddBefore, then calls Update so the form redraws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both values are kept in shared fields because OnFormDataUpdateAfter reloads the
                // form from this same document instance.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo =
                  UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPT) as IIngredientTemplate;
                {
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Unlike add and delete, this path does not freeze the form.
                    if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) != true)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        
        /// <summary>
        /// Runs after a successful update. It uses tempForm and tempUdo as left by
        /// OnFormDataUpdateBefore, not businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a short number user data source named "Load". If adding it fails, the
                    // error is ignored so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (System.Exception)
                {
                }

                // Copies the document's values back onto the form. Errors here are reported and
                // logged but not rethrown, and the form is unfrozen on both paths.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception exc)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }

                try
                {
                    // Sets "Load" to 2 after the reload. A failure to set it is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = (2).ToString();
                }
                catch (System.Exception)
                {
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the record into a fresh document and cancels the delete when CanDelete returns
        /// anything other than true.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                      UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPT) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (udo.CanDelete() != true)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs whether or not the delete was cancelled, so the form is never left
                    // frozen by this handler.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a fresh document from the form, then writes it back to the form, all while the
        /// form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                      UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPT) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // A form in view mode keeps that mode. Any other mode is set to OK after the
                    // reload.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to forms whose FormTypeEx matches the string in the class
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
