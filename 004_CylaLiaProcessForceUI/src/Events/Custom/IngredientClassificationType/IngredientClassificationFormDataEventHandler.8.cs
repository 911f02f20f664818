/*
 * Runs the data events of the form whose type is "DORBEFEN_IgdClTp", checking or refreshing its
 * ingredient classification type record. Each handler that has a body asks UdoFactoryClass for a
 * new document object and fills it from the form with LoadFromForm. Before add, update or delete,
 * the object checks the data, and a failed check cancels the action through SetBubbleEvent(false).
 * After an update or a load, LoadToForm writes the object back into the form. Errors go to the
 * status bar and to ExceptionHandler. No state is kept between events, because every call builds
 * its own object.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using IngredientClasifficationTypeDocument = CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassificationType;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so these handlers act on that
    /// form only.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new record before it is added and cancels the add if the check fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IngredientClasifficationTypeDocument tempUdo;
            try
            {
                // The form is frozen while the object reads and writes its fields, and the finally
                // block unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                // If the factory returns an object that isn't the expected type, "as" gives null
                // and the next call throws; the catch below then reports the error and cancels the
                // add.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_IngredientClassificationType) as IngredientClasifficationTypeDocument;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the check failed, so the object's ErrorDescription is shown
                // and the add is stopped.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Works like the add check but calls LoadToFormBeforeUpdate and reports errors under the
        /// update message key.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IngredientClasifficationTypeDocument tempUdo;
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_IngredientClassificationType) as IngredientClasifficationTypeDocument;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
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
        /// After an update is saved, the record is read back from the form and written into it
        /// again.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IngredientClasifficationTypeDocument tempUdo;
            try
            {
                // Adds a one-character short-number user data source named "Load"; if Add throws,
                // the error is discarded and the handler carries on.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_IngredientClassificationType) as IngredientClasifficationTypeDocument;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);                
                // Both the success path and the catch unfreeze the form, so it ends unfrozen
                // whichever way the reload goes.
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
                // This runs in its own try, so "Load" is set to "1" even when the reload above
                // failed; if the source is missing, the error is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Before a delete, CanDelete decides whether the record may be removed; false or an
        /// exception cancels the delete and shows the reason.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IngredientClasifficationTypeDocument tempUdo;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_IngredientClassificationType) as IngredientClasifficationTypeDocument;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)tempUdo).ErrorDescription);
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

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record is loaded, the object rebuilds the form contents through LoadFromForm and
        /// then LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IngredientClasifficationTypeDocument tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_IngredientClassificationType) as IngredientClasifficationTypeDocument;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // Once the values are written back, the form is set to OK mode so the loaded
                // record shows no pending changes; a form in view mode is left as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;                
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported; nothing is cancelled, because the load has
                // already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when the form type exactly matches the string in the attribute;
            // any other form is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
