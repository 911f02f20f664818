/*
 * Validates ingredient classification type records on their form and refreshes the form around SAP
 * Business One data events. Each handler that acts builds a new document for
 * Ot_IngredientClassificationType through UdoFactoryClass and copies the form's values into it
 * with LoadFromForm. It then either checks the record (add, update, delete) or writes it back with
 * LoadToForm (after update, after load). A failed check or an exception shows a status bar
 * message, and in before events it also calls SetBubbleEvent(false). The update pair shares
 * tempForm and tempUdo, so the before handler must run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using SBO.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        #region [Add]

        /// <summary>
        /// Freezes the form while it is read and validated, and the finally block unfreezes it
        /// whether the check passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ot_IngredientClassificationType) as IIngredientClassificationType;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // A false result means the record must not be added; the document's
                    // ErrorDescription gives the reason shown to the user.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // Errors are logged as well as shown, and the add is cancelled through
                    // SetBubbleEvent(false).
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion

        #region [Update]

        /// <summary>
        /// Keeps the form and the loaded document in tempForm and tempUdo so OnFormDataUpdateAfter
        /// can write the same document back after the save; each update overwrites them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ot_IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update and shows ErrorDescription, the same pattern
                // as the add check.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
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

        /// <summary>
        /// Reads the tempForm and tempUdo stored by OnFormDataUpdateBefore, so it depends on that
        /// handler having run first for this form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a short-number user data source of length 1 named Load; any failure
                    // here is ignored so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception) { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Both branches unfreeze because this block has no finally clause.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Sets Load to "1" after the reload attempt; this runs even when LoadToForm
                    // failed, and its own errors are ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception) { }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion

        #region [Delete]

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ot_IngredientClassificationType) as IIngredientClassificationType;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the record may be removed; on false the delete is
                    // cancelled and ErrorDescription explains why.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion

        #region [Load/Search]

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the form's values pass through the document and are written
        /// back with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ot_IngredientClassificationType) as IIngredientClassificationType;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // LoadToForm writes into the form, so the mode is reset to OK to show the
                    // record as unchanged; view mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are only shown and logged; this handler does not call
                    // SetBubbleEvent(false).
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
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

        /// <summary>
        /// Only forms whose FormTypeEx is DORBEFEN_IgdClTp, the id also given to EnableEvent, are
        /// handled; any other form returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }

        #endregion
    }
}
