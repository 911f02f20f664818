/*
 * Handles the add, update, delete and load data events of forms whose type is "DORBEFEN_IgdTmpl",
 * routing each through an ingredient template document filled from the form. Each Before handler
 * builds the document, runs a check, and on failure shows a status bar error and calls
 * SetBubbleEvent(false) to cancel the action. Add freezes the form in its Before step and
 * unfreezes it in its After step, so the two handlers are paired. Update keeps the form and
 * document in tempForm and tempUdo between OnFormDataUpdateBefore and OnFormDataUpdateAfter, so
 * the After step needs the Before step to have run first.
 */
using System;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks the form before an add. On success the form stays frozen, and OnFormDataAddAfter
        /// unfreezes it; it is unfrozen here only when the add is cancelled or fails.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                {
                    try
                    {
                        tempForm.Freeze(true);

                        // A new document is built for every event and filled from the form's
                        // current data before any check runs on it.
                        IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.KKS_IgredientTemplate) as IIngredientTemplate;
                        ((UIUDOBean)udo).LoadFromForm(tempForm);

                        // LoadToFormBeforeAdd returns false to reject the add, and its
                        // ErrorDescription becomes the status bar message.
                        if (!((UIUDOBean)udo).LoadToFormBeforeAdd(tempForm))
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                            // Cancelling the add stops the normal path to OnFormDataAddAfter, so
                            // the freeze is released here instead.
                            SetBubbleEvent(false);
                            tempForm.Freeze(false);
                        }


                    }
                    catch (Exception ex)
                    {
                        // Any exception also cancels the add, after it is shown to the user and
                        // registered with ExceptionHandler.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace kept.
                throw;
            }
        }

        /// <summary>
        /// Releases the freeze set in OnFormDataAddBefore and redraws the form with Update.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var currentForm = businessObjectInfo.CurrentForm;
                currentForm.Freeze(false);
                currentForm.Update();
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Unlike add, this step does not freeze the form. It stores the form and the filled
        /// document in fields, which OnFormDataUpdateAfter reads later.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    try
                    {
                        tempForm = businessObjectInfo.CurrentForm;
                        tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.KKS_IgredientTemplate) as IIngredientTemplate;
                        ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                        // A false result from LoadToFormBeforeUpdate cancels the update and shows
                        // the document's ErrorDescription.
                        if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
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
            }
            catch (Exception ex)
            {
                throw;
            }


        }

        /// <summary>
        /// Uses tempForm and tempUdo as left by OnFormDataUpdateBefore and writes the document back
        /// to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a "Load" user data source of type short number and size 5. Any
                    // exception from Add is swallowed, so the later Item("Load") lookup runs
                    // whether or not this call succeeded.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception ex)
                {
                }


                {


                    try
                    {
                        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                        // The form is unfrozen on both the success path and the error path.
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
                        // Sets "Load" to "2" once the document has been written back. A failure
                        // here is ignored.
                        tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                    }
                    catch (Exception ex)
                    {
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }


        }


        /// <summary>
        /// Checks the form before a delete. The finally block releases the freeze on every path,
        /// including a rejected delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var currentForm = businessObjectInfo.CurrentForm;

                {
                    try
                    {
                        currentForm.Freeze(true);

                        IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.KKS_IgredientTemplate) as IIngredientTemplate;
                        ((UIUDOBean)udo).LoadFromForm(currentForm);
                        // CanDelete returning false cancels the delete and shows the document's
                        // ErrorDescription.
                        if (!udo.CanDelete())
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }


        }

        /// <summary>
        /// After a record loads, the form data goes into a document and back out to the form.
        /// Errors are reported but cancel nothing.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var currentForm = businessObjectInfo.CurrentForm;

                {
                    try
                    {
                        currentForm.Freeze(true);
                        IIngredientTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.KKS_IgredientTemplate) as IIngredientTemplate;
                        ((UIUDOBean)udo).LoadFromForm(currentForm);
                        ((UIUDOBean)udo).LoadToForm(currentForm);
                        // Any mode other than view mode is reset to OK mode after the form is
                        // rewritten. View mode is kept as it is.
                        if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        {
                            currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }


                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Handles only forms whose FormTypeEx matches the string given to EnableEvent. For
                // any other form type it returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
            }
            catch (Exception ex)
            {
                throw;
            }

        }

    }
}
