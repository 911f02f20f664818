/*
 * Checks and reloads calendar template records when the SAP Business One form adds, updates,
 * deletes or loads one. Each handler asks the factory for a fresh calendar template document,
 * fills it from the form with LoadFromForm, and then either validates it or writes it back with
 * LoadToForm. On failure it shows a status-bar message, registers the error and calls
 * SetBubbleEvent(false) to cancel the event. Update before keeps its form and document in the
 * tempForm and tempUdo fields, and update after reuses them, so update after relies on update
 * before having run first. A user data source named "Load" is reset to "0" on load and set to "3"
 * after an update's write-back.
 */
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {

        public CalendarTemplateDataEventHandler()
        {

        }
        /// <summary>
        /// Freezes the form, builds a document from its fields, and cancels the add if
        /// LoadToFormBeforeAdd reports failure; the finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
                    ((UIUDOBean)udo).LoadFromForm(form);
                    
                    // A false result means the document refused the add, so its ErrorDescription
                    // is shown and the add is cancelled.
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        form.Freeze(false);
                        SetBubbleEvent(false);
                    }
                    
                    
                    
                }
                catch (Exception ex)
                {
                    // Any exception during building or checking also cancels the add, so a record
                    // is never saved after a check that did not finish.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in fields rather than locals because OnFormDataUpdateAfter reads the
                    // same form and document after the update is saved.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    // There is no finally here, so on success the form stays frozen until
                    // OnFormDataUpdateAfter unfreezes it.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // The null-conditional covers an exception thrown before tempForm was first
                    // assigned.
                    tempForm?.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch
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
                    // Add throws when "Load" already exists; the empty catch ignores that, so the
                    // later Item call finds the source either way.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                    
                }
                catch (Exception ex)
                {
                    // The form is unfrozen here as well, so a failed write-back does not leave it
                    // frozen; the update itself is already saved and is not cancelled.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Marks "Load" as "3" after the write-back; any error here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch { }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Builds the document from the form and cancels the delete when CanDelete returns false or
        /// any exception occurs.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
                    ((UIUDOBean)udo).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);

                    }

                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unfreezing in finally covers the refused, failed and allowed cases alike.
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Item throws when the source does not exist yet, so the catch creates it
                    // (length 5) and then sets it; either way "Load" is "0" before each load.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Round-trips the loaded record through the document so that LoadToForm can
                    // rewrite the form fields after the load.
                    var entity = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;
                    ((UIUDOBean)entity).LoadFromForm(form);
                    ((UIUDOBean)entity).LoadToForm(form);
                    // Edit modes become OK mode, so a freshly loaded record does not show as
                    // changed; view mode is kept as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    else
                    {
                        form.Mode = BoFormMode.fm_VIEW_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are reported and registered but do not cancel anything; the load
                    // has already happened.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// The comparison is exact and case-sensitive, so any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose type is DORBEFEN_CalTemplate reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
            }
            catch
            {

                throw;
            }
        }

    }
}
