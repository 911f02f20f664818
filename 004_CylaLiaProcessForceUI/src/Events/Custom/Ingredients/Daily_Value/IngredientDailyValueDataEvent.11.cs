/*
 * Handles the add, update, delete and load data events of the ingredient daily-value master data
 * form, identified by form type "DORBEFEN_IdgDV". Each handler creates a daily-value document from
 * the factory, fills it from the form, and lets it validate the form or write back to it. A failed
 * check or an exception shows a status-bar error, and in the before handlers it calls
 * SetBubbleEvent(false) to cancel the action. Update is split across two calls: the before handler
 * stores the form and document in tempForm and tempUdo, and the after handler reuses them, so it
 * depends on the before handler having run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CT_UI = CylaLia.Core.UI;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    [LogException]
    partial class IngredientDailyValueDataEvent : CT_UI.Events.ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent() : base()
        {
        }
        /// <summary>
        /// Runs before a record is added. When LoadToFormBeforeAdd returns false, the document's
        /// ErrorDescription is shown and the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The as cast gives null if the factory result is not this interface. The next
                // line would then throw, and the catch block cancels the add.
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument("", ObjectTypes.filIgrDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                // The finally block also runs on both return paths, so the form is unfrozen
                // whether the add goes ahead or is cancelled.
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only unfreezes the form once the add has finished. Any exception is rethrown unchanged.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It also does not
        /// return early, because there is nothing after the check.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in tempForm and tempUdo so OnFormDataUpdateAfter can write this same
                // document back to the form after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.filIgrDailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ((IUDOBean)tempUdo).ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a "Load" user data source. Any error is swallowed, for example when an
                // earlier update already added it, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            // Writes the stored document back to the form. Freeze(false) is called on both the
            // success path and the error path. Errors are only reported, because the update has
            // already happened.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Sets "Load" to "1" only after the reload has been attempted. A failure here is
                // ignored as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Runs before a delete. The document's CanDelete decides, and a false result cancels the
        /// delete and shows ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument("", ObjectTypes.filIgrDailyValue) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// After a record loads, the document reads the form and then writes back to it. The form
        /// is then set to OK mode, unless it is in view mode, which is left as it is.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument("", ObjectTypes.filIgrDailyValue) as IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exc.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    // Load errors are reported but do not call SetBubbleEvent. The finally block
                    // still unfreezes the form after this return.
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [LogException]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_IdgDV" are handled, matching the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
            }
            catch (System.Exception)
            {
                // throw; rethrows the original exception with its stack trace intact.
                throw;
            }
        }
    }
}
