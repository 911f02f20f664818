/*
 * Handles SAP Business One form data events for the DORBEFEN_IgdClass form. Before an add, update
 * or delete, it builds an ingredient classification document from the factory and fills it from
 * the form. If validation fails or anything throws, it shows the error in the status bar and
 * cancels the event with SetBubbleEvent(false). Update is split across two handlers that share the
 * tempForm and tempUdo fields, so the before handler must run first. After a load, the document is
 * read from the form and written back, and the form is set to OK mode unless it is in view mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Custom.UDO.DocumentWithStatus;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() { }

        /// <summary>
        /// Freezes the form while a document is rebuilt from its contents. If LoadToFormBeforeAdd
        /// returns false, the add is blocked and the document's ErrorDescription is shown. The
        /// finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var newData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (newData as UIUDOBean).LoadFromForm(form);
                if (!(newData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", newData.ErrorDescription);
                    // Setting the bubble event to false cancels the add, so SAP Business One
                    // writes no record.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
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
        /// Does not freeze the form. It stores the form and the filled document in tempForm and
        /// tempUdo, which OnFormDataUpdateAfter then reuses. Both fields are replaced on every
        /// update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Looks the form up by FormUID among the application's open forms instead of using
                // CurrentForm.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
        }
        /// <summary>
        /// Writes the document stored by the preceding update-before call back to the stored form.
        /// Each step has its own try block, so a failure in one step does not skip the steps after
        /// it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character numeric "Load" user data source. Errors from Add are
                    // ignored, so the reload below still runs when the source cannot be added.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // There is no finally block here, so the form is unfrozen separately in the
                    // success path and in the catch path.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets "Load" to 1 only after the reload has been attempted. A failure here is
                    // swallowed.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {

                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// The delete goes ahead only when CanDelete returns true for the document built from the
        /// form. Otherwise the event is cancelled and the reason is shown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var newData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (newData as UIUDOBean).LoadFromForm(form);
                if (!newData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", newData.ErrorDescription);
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
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (data as UIUDOBean).LoadFromForm(form);
                (data as UIUDOBean).LoadToForm(form);
                // View mode is left unchanged. Any other mode is forced to OK, so the values just
                // written by LoadToForm do not leave the form marked as having pending changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                // Load errors are only reported and logged, because this runs after the data has
                // already loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Only forms of type DORBEFEN_IgdClass are handled; data events from any other form type are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
