/*
 * Validates and refreshes nutrient records on SAP Business One forms whose form type is
 * "DORBEFEN_Nutrient", as filtered by HandleEvent. Each handler builds a fresh INutrient document
 * from the factory and fills it from the form with LoadFromForm. The add, update and delete
 * before-handlers then run the document's own check. If that check fails or throws, the handler
 * shows a status bar message and calls SetBubbleEvent(false) to cancel the operation. The update
 * pair shares the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler() : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads from it and
                // writes back to it; the finally block unfreezes it even when an exception is
                // thrown.
                form.Freeze(true);
                INutrient dbUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otNutrient) as INutrient;
                (dbUdo as UIUDOBean).LoadFromForm(form);
                // A false return from LoadToFormBeforeAdd means the document rejected the add, and
                // ErrorDescription holds its reason.
                if (!(dbUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", dbUdo.ErrorDescription);
                    // Cancelling the bubble stops the add from going ahead.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Holds the form and document in fields so that OnFormDataUpdateAfter can write
                // the same document back to the same form after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otNutrient) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
              
                // Like the add check, a false result cancels the update and shows the document's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" user data source is swallowed, so the
                // reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {

            }
            // Writes the document captured before the update back onto the form. On failure the
            // form is still unfrozen and the error is reported, but the update itself is not
            // cancelled.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                // Sets "Load" to "1" after the reload; errors here are also ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {

            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient dbUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otNutrient) as INutrient;
                (dbUdo as UIUDOBean).LoadFromForm(form);
                // Delete is guarded by CanDelete instead of a LoadToForm check, and the form is
                // not written back.
                if (!dbUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", dbUdo.ErrorDescription);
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
			Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient dbUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otNutrient) as INutrient;
                (dbUdo as UIUDOBean).LoadFromForm(form);
                (dbUdo as UIUDOBean).LoadToForm(form);
                // Leaves view mode as it is; in any other mode, setting OK mode after LoadToForm
                // shows the freshly loaded record as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are reported but nothing is cancelled, because this runs after the
                // data has already loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the form type; any other form makes this handler skip
            // the event.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
            return result;
        }
    }
}
