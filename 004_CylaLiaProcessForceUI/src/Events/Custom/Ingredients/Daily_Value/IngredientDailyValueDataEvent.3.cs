/*
 * Handles the data events of forms whose type is "DORBEFEN_IdgDV": it validates adds, updates and
 * deletes, and rewrites the form after loads and updates. Each handler builds a daily-value
 * document through UdoFactoryClass and fills it from the form with LoadFromForm. It then either
 * asks the document to approve the action or writes the document back with LoadToForm. A failed
 * check shows a status-bar error and calls SetBubbleEvent(false) to cancel the pending action. The
 * update pair shares the tempForm and tempUdo fields, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run first for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redrawing while the document reads the form, and the
                    // finally block unfreezes it on every path, including the early returns.
                    form.Freeze(true);
                    IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.idcDocument_Idg_DailyValue) as IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd returning false vetoes the add, and the document's
                    // ErrorDescription supplies the message the user sees.
                    if (!((UIUDOBean)(udo as UIUDOBean)).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the check also cancels the add, after it has been shown
                    // on the status bar and registered with ExceptionHandler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace, so exceptions escaping the inner
                // handling reach the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // The only work here is unfreezing the form in the finally block.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Stored in fields rather than locals so that OnFormDataUpdateAfter can reuse
                    // this same form and document once the update has gone through.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.idcDocument_Idg_DailyValue) as IIngredientDailyValueMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // LoadToFormBeforeUpdate returning false cancels the update, with
                    // tempUdo.ErrorDescription as the reason shown to the user.
                    if (!((UIUDOBean)(tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a "Load" user data source holding a short number; any failure here,
                    // such as the source already existing from an earlier update, is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }catch(Exception ex) {}

                // Writes the values of the document built before the update back to the form, and
                // the form is unfrozen whether or not the write succeeds.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);                    
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // Errors here are only shown and registered, because this after-event has no
                    // bubble event to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);                    
                }
                try
                {
                    // Sets the "Load" data source to "1" once the write-back has been attempted,
                    // and ignores any failure.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idcDocument_Idg_DailyValue) as IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // CanDelete decides whether the record may be removed, and false cancels the
                    // delete with the document's ErrorDescription as the message.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                  
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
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

        /// <summary>
        /// After a record loads, the document is filled from the form and immediately written back,
        /// so the form shows the document's view of the record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.idcDocument_Idg_DailyValue) as IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Outside view mode, the form is set to OK mode after the write-back so the
                    // freshly loaded record does not count as modified, and view mode is left as
                    // it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load error is only reported and registered, and the record stays loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);                    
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

        /// <summary>
        /// Decides whether this class processes an event with an exact, case-sensitive string
        /// comparison, so "dorbefen_idgdv" or any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bool ret = false;

                // Only data events from the "DORBEFEN_IdgDV" form type are handled, which matches the
                // EnableEvent attribute on the class.
                if (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV")
                    ret = true;

                return ret;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
