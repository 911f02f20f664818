/*
 * Checks and refreshes the DORBEFEN_IgdClTp form's data through SAP Business One form data events
 * by rebuilding an ingredient classification document object from the form in every handler.
 * Before add, update and delete, the object validates the form contents. If validation fails or
 * throws, the error goes to the status bar and the event is cancelled with SetBubbleEvent(false).
 * After a load or an update, the object reads the form and writes its values back. No document
 * object is kept between events, so the form is the only state the handlers share.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    /// <summary>
    /// The event is wired for the form type DORBEFEN_IgdClTp, and HandleEvent accepts only that type.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal class IngredientClassificationFormDataEventHandler : ApplicationDataEvent

    {
        /// <summary>
        /// The base IgnorForms list is given a single entry, "N/A", whenever the handler is
        /// constructed.
        /// </summary>
        public IngredientClassificationFormDataEventHandler() { base.IgnorForms = new string[] { "N/A" }; }

        /// <summary>
        /// Runs before a new record is saved and vetoes the save when the document object rejects
        /// the form contents.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form is frozen while the object reads and possibly rewrites fields, and
                    // the finally block always unfreezes it, even after an exception.
                    form.Freeze(true);
                    // A new document object is built for each event and filled from the current
                    // form, so it always sees what the user just entered.
                    var Udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    ((API.Core.UIUDOBean)Udo).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false on failure, and its reason is read from
                    // ErrorDescription for the message.
                    if (!((API.Core.UIUDOBean)Udo).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Both the status bar message and RegisterError receive the exception text,
                    // and the add is cancelled just as for a refused validation.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// This follows the same pattern as the add handler but calls LoadToFormBeforeUpdate, and
        /// it does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                var tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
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

        /// <summary>
        /// Runs after an update is saved and pushes the document object's values back into the form
        /// so that it shows them.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    // A one-character short-number user data source named Load is created. If Add
                    // fails, for example because an earlier update already added it, the error is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                try
                {
                    var tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path, but this
                    // handler never cancels the event because the save has already happened.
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
                    // After the reload, Load is set to "1". Any failure here is swallowed as well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before deletion and cancels it when CanDelete refuses. The refusal text comes from
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var Udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    ((API.Core.UIUDOBean)Udo).LoadFromForm(form);
                    // Only LoadFromForm runs before this check, so CanDelete judges the values
                    // currently in the form.
                    if (!Udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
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
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record is loaded, the form is passed through the document object, which reads it
        /// and writes it back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var Udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    ((API.Core.UIUDOBean)Udo).LoadFromForm(form);
                    ((API.Core.UIUDOBean)Udo).LoadToForm(form);
                    // Writing values back may make the form look edited, so any mode other than
                    // view mode is reset to OK mode, which marks the record as unchanged.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load error is shown and logged but is not cancelled, because the record is
                    // already loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The string == comparison is ordinal and case-sensitive, so a form type that differs
            // only in letter case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
