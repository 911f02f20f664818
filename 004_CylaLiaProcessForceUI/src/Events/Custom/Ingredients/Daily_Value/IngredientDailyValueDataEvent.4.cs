/*
 * Handles data events for forms of type "DORBEFEN_IdgDV", passing each add, update, delete and
 * load through an ingredient daily value object made by UdoFactoryClass. Most handlers copy the
 * form's fields into a fresh object and ask it to check the data or write values back to the form.
 * On failure they show a status bar error and call SetBubbleEvent(false) to stop the event. The
 * update pair is the only place that keeps state between calls: the before handler stores the form
 * and object in tempForm and tempUdo, and the after handler reuses them, so it relies on the
 * before handler having run for the same update. Exceptions are registered with ExceptionHandler
 * and not rethrown.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        #region ApplicationDataEvent

        /// <summary>
        /// Runs before a record is added; the object is filled from the form and then checks and
        /// adjusts it through LoadToFormBeforeAdd, and a false result cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is written; the finally block unfreezes it
                // on every path, including the early return and exceptions.
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Stopping the bubble keeps the add from going ahead, so nothing is saved.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, the same as a failed check.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unfreezes the form once the add has finished.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields so OnFormDataUpdateAfter can reload this same object into this
                // same form after the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update, and the message comes from the object's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a user data source named "Load"; any exception here is ignored so the
                // reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // Writes the stored object back into the form, then unfreezes it; the catch also
            // unfreezes, so the form is not left frozen after an error.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Sets "Load" to 1 once the reload is done; a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                // The object decides from its loaded data whether the record may be deleted; false
                // keeps the record and shows the reason.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record is loaded, the object is built from the form and written back to it so
        /// its values are shown in the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                (udo as UIUDOBean).LoadToForm(form);
                // Resets the form to OK mode so the loaded record shows as unchanged; view mode is
                // left as it is so a read-only form stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion ApplicationDataEvent

        #region ApplicationEvent

        /// <summary>
        /// Accepts only forms whose extended type is exactly "DORBEFEN_IdgDV", the same name as in
        /// the EnableEvent attribute; any other form returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }

        #endregion ApplicationEvent
    }
}
