/*
 * Checks and refreshes a calendar template form around SAP Business One form data events. Before
 * an add, update or delete, it builds a temporary calendar template object from the form's values,
 * and it cancels the event with SetBubbleEvent(false) when that object rejects the data or an
 * exception occurs. After a load, it rebuilds the object and writes it back to the form. The
 * update path spans two events: OnFormDataUpdateBefore stores the form and object in the fields
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the before event must run first.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Copies the form into a fresh calendar template object. LoadToFormBeforeAdd returning
        /// false means the data is rejected: its ErrorDescription is shown and the add is
        /// cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // The freeze is undone in the finally block on every path, including the
                    // rejection and exception branches.
                    form.Freeze(true);

                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;
                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        form.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while checking is reported, registered and also cancels the
                    // add, so a failed check never lets the record through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add handler, this keeps the form and object in fields for
        /// OnFormDataUpdateAfter. There is no finally block, so on success the form stays frozen
        /// until the after event unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the update is rejected: the error is shown, the form is
                // unfrozen and the update is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
                
                
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // tempForm is checked because the exception may be raised before any form was
                // assigned to the field.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
            
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by OnFormDataUpdateBefore for the same update. It
        /// writes the object back to the form and ends the freeze started there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Creates the "Load" user data source (length 1) when it is missing. If it
                    // already exists, Add throws and the empty catch ignores it.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The freeze is released even when LoadToForm fails, and the error is only
                    // reported because the update has already happened.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    
                }
                try 
                { 
                    // Sets "Load" to "3" after the form is refreshed. Any failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3"; 
                }
                catch { }
            }
            catch (Exception)
            {
             
                throw;
            }
        }

        /// <summary>
        /// CanDelete decides whether the delete may proceed. A false result or an exception cancels
        /// the delete, and finally always unfreezes the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;
                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Resets "Load" to "0" before the record loads. If Item throws because the
                    // source doesn't exist yet, the catch creates it with length 5 and sets it.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // Reading the form into the object and writing it straight back lets the
                    // object refill the form after a record is loaded.
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    (tempUdo as UIUDOBean).LoadToForm(form);

                    // Any mode except view becomes OK mode after the load, so the freshly loaded
                    // record shows no pending changes. View mode is reassigned so it stays view.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    else
                        form.Mode = BoFormMode.fm_VIEW_MODE;
                }
                catch (Exception ex) 
                {
                    // Load errors are reported and registered but don't cancel anything, because
                    // SetBubbleEvent isn't called here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only when the form type string equals the one named in the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
