/*
 * Gives SAP Business One forms of type DORBEFEN_IgdClTp their data-event handling for an
 * ingredient classification type object. Each before-event gets a new object from the factory,
 * fills it from the form and asks it to validate. On failure it shows a status-bar error and
 * clears the bubble flag, so the add, update or delete does not go ahead. An update spans two
 * calls: the before-handler keeps the form and object in tempForm and tempUdo, and the
 * after-handler writes that object back to the form. After a record loads, the object repopulates
 * the form and the form mode is reset.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved. LoadToFormBeforeAdd returns false when the object
        /// rejects the data, and the object's ErrorDescription is then shown to the user.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IIngredientClassificationType ingredientClassificationType;
                        form = businessObjectInfo.CurrentForm;
                        try
                        {
                            // The form stays frozen while values move between the form and the
                            // object. The finally block always unfreezes it, including when an
                            // exception is raised.
                            form.Freeze(true);
                            ingredientClassificationType = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                            (ingredientClassificationType as UIUDOBean).LoadFromForm(form);                            
                            if (!(ingredientClassificationType as UIUDOBean).LoadToFormBeforeAdd(form))
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingredientClassificationType.ErrorDescription);
                                // Clearing the bubble flag on a before-event stops SAP Business
                                // One from carrying out the add.
                                this.SetBubbleEvent(false);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                            // In the add, update and delete handlers, an exception is shown on the
                            // status bar and passed to the central error handler, and then the
                            // event is cancelled.
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            this.SetBubbleEvent(false);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It keeps the form
        /// and object in tempForm and tempUdo rather than in locals because OnFormDataUpdateAfter
        /// reads them back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;

                this.tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm);
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }


        /// <summary>
        /// Depends on OnFormDataUpdateBefore having stored tempForm and tempUdo for the same
        /// update, and does not read businessObjectInfo itself.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a one-character short-number user data source named Load. Any exception
                // from Add is swallowed, so a failure here never stops LoadToForm below from
                // running.
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                // Freeze(false) is called on both the success path and the error path because this
                // block has no finally.
                this.tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // The Load value is set only after LoadToForm has been attempted, whether or not
                // that call succeeded, and any failure here is ignored.
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs before a record is removed. The object decides through CanDelete, and a false
        /// result blocks the deletion and shows its ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
                        form = businessObjectInfo.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            IIngredientClassificationType ingredientClassificationType;
                            ingredientClassificationType = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                            (ingredientClassificationType as UIUDOBean).LoadFromForm(form);

                            if (!ingredientClassificationType.CanDelete())
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingredientClassificationType.ErrorDescription);
                                this.SetBubbleEvent(false);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            this.SetBubbleEvent(false);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Runs once a record has been read into the form. The object is filled from the form and
        /// then written back, so the form shows the values as LoadToForm sets them.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;            
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var ingredientClassificationType = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (ingredientClassificationType as UIUDOBean).LoadFromForm(form);
                (ingredientClassificationType as UIUDOBean).LoadToForm(form);
                // A form in view mode is left as it is. Any other mode, for example add or update
                // mode, is set to OK mode so the loaded record starts with no pending changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are reported and logged, but unlike the before-events nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }            
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_IgdClTp are handled; every other form type is
            // passed over.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
            return result;
        }
    }
}
