/*
 * Runs the SAP Business One data events for the ingredient daily value form. Before add, update
 * and delete, it builds a new ingredient daily value document from the factory and fills it from
 * the form. It then runs a check, and if the check fails or throws, it cancels the event with
 * SetBubbleEvent(false) and shows a status bar error. After load and after update, the document's
 * data is written back into the form. The update handlers share the instance fields tempForm and
 * tempUdo, so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run first on the same
 * instance.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    /// <summary>
    /// Ingredient Daily Value Data Event
    /// </summary>
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        /// <summary>
        /// Ingredient Daily Value Data Event Constructor
        /// </summary>
        public IngredientDailyValueDataEvent() : base() { }
        /// <summary>
        /// On add form before
        /// </summary>
        /// <param name="businessObjectInfo">business Object Info</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try block so that the finally block can still unfreeze
            // it.
            var xForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads the form, and the finally block
                // releases the freeze on every path, including the early returns.
                xForm.Freeze(true);
                var tempUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (tempUDO as UIUDOBean).LoadFromForm(xForm);
                // A false result means the document refused the add, and its ErrorDescription
                // explains why.
                if (!(tempUDO as UIUDOBean).LoadToFormBeforeAdd(xForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUDO.ErrorDescription);
                    // Cancelling the bubble stops the add, so the record is not saved.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exc)
            {
                // Any exception while building or checking the document also cancels the add,
                // after the message is shown and the error is registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true,exc);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                xForm.Freeze(false);
            }

        }
        /// <summary>
        /// On add form after
        /// </summary>
        /// <param name="businessObjectInfo">business Object Info</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only unfreezes the form, so it is not left frozen once the add has finished.
            businessObjectInfo.CurrentForm.Freeze(false);
        }
        /// <summary>
        /// On update form before
        /// </summary>
        /// <param name="businessObjectInfo">business Object Info</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {        
            // Unlike add and delete, this handler does not freeze the form.
            try
            {
                // The form and document are kept in fields because OnFormDataUpdateAfter reloads
                // the form from this same document.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm);
                // On failure the update is cancelled, and no return is needed because nothing
                // follows the check.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true,exc);
                this.SetBubbleEvent(false);
            }
            
        }
        /// <summary>
        /// On update form after
        /// </summary>
        /// <param name="businessObjectInfo">business Object Info</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a "Load" user data source. If an earlier update on the same form already
                // added it, the call throws and the empty catch ignores it, so the source is
                // created only once.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            // Writes the document built before the update back into the form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                // The freeze is released on the error path too, matching the success path above.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true,exc);
            }
            try
            {
                // Marks "Load" as "1" once the form has been reloaded, and any failure is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }

        }
        /// <summary>
        /// On delete form before
        /// </summary>
        /// <param name="businessObjectInfo">business Object Info</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var xForm = businessObjectInfo.CurrentForm;
            try
            {
                xForm.Freeze(true);
                var tempUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (tempUDO as UIUDOBean).LoadFromForm(xForm);
                // CanDelete decides whether the delete may go ahead, and when it refuses,
                // ErrorDescription holds the reason.
                if (!tempUDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUDO.ErrorDescription);
                    // Cancelling the bubble keeps the record from being deleted.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true,exc);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                xForm.Freeze(false);
            }
        }
        /// <summary>
        /// On form data load after
        /// </summary>
        /// <param name="businessObjectInfo">business Object Info</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var xForm = businessObjectInfo.CurrentForm;
            try
            {
                xForm.Freeze(true);
                // The document is filled from the form and then written straight back to it, so
                // its own loading logic runs on every freshly loaded record.
                var tempUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (tempUDO as UIUDOBean).LoadFromForm(xForm);
                (tempUDO as UIUDOBean).LoadToForm(xForm);
                // Writing values into the form can switch it to update mode, so the form is reset
                // to OK mode to show the loaded record as unchanged. View mode is left as it is.
                if(xForm.Mode!=BoFormMode.fm_VIEW_MODE)
                    xForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                // Errors here are only reported and registered; the event is not cancelled, since
                // the load has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true,exc);
            }
            finally
            {
                xForm.Freeze(false);
            }

        }
        /// <summary>
        /// Business Object Event Handler
        /// </summary>
        /// <param name="businessObjectInfo">business Object Info</param>
        /// <returns></returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the form type DORBEFEN_IdgDV are handled, matching the EnableEvent
            // attribute.
            bool isValid = businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
            // Any other form type returns false and is not handled by this class.
            return isValid;
        }
    }
}
