/*
 * Validates and refreshes the calendar template form's data events. Before an add, update or
 * delete, it creates a calendar template document from the factory, fills it from the form and
 * cancels the action with SetBubbleEvent(false) when a check fails. The update pair shares the
 * class-level tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. A user data source named "Load" is set to "0" before a record loads and
 * to "3" after an update.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Stops the add when the document built from the form fails LoadToFormBeforeAdd, showing
        /// its ErrorDescription in the status bar.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Declared outside the inner try so the finally block can unfreeze the form
                // whether the checks pass or throw.
                Form tempForm;
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    try
                    {
                        tempForm.Freeze(true);
                        var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CT_ENG_CalendarTemplate) as ICalendarTemplate;
                        ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                        // A false result cancels the add; a true result lets the add continue with
                        // no message.
                        if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                            tempForm.Freeze(false);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception is shown, registered and also cancels the add, so a failed
                        // build never reaches the database.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        tempForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Unlike the add and delete handlers, this stores the form and document in class-level
        /// fields and has no finally, so on success the form stays frozen until
        /// OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    {
                        tempForm = businessObjectInfo.CurrentForm;
                        tempForm.Freeze(true);
                        tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CT_ENG_CalendarTemplate) as ICalendarTemplate;
                        ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                        // A false result shows the document's ErrorDescription, unfreezes the form
                        // and cancels the update.
                        if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                            tempForm.Freeze(false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reuses the tempForm and tempUdo stored by OnFormDataUpdateBefore to write the saved
        /// values back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // An error here, for example when "Load" already exists, is swallowed so the
                    // reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                { }

                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // This releases the freeze set by OnFormDataUpdateBefore on its success path.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // Unfreezes on failure too, so the form is not left frozen after a reload
                    // error.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
	        try
	        {
		        // Marks the form with "3" after the update; a failure here is ignored.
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
        /// Cancels the delete when CanDelete on the document built from the form returns false,
        /// reporting its ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm;
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    try
                    {
                        tempForm.Freeze(true);
                        var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CT_ENG_CalendarTemplate) as ICalendarTemplate;
                        ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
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
                    finally
                    {
                        tempForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Resets the "Load" data source to "0" before a record is loaded.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm;
                {
                    tempForm = businessObjectInfo.CurrentForm;

		    // Item throws when "Load" is missing, so the catch creates it, with size 5, and then
		    // sets the same value.
		    try 
		    { 
			tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
		    }
	            catch 
		    { 
			tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER,5);
			tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
		    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, it rebuilds the document from the form and writes it back so the
        /// document's values replace the raw form values.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm;
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    try
                    {
                        tempForm.Freeze(true);
                        var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CT_ENG_CalendarTemplate) as ICalendarTemplate;
                        ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                        // Writing values onto a form can switch it to update mode; setting OK mode
                        // marks the just-loaded record as unchanged, while view mode is kept as it
                        // was.
                        if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        {
                            tempForm.Mode = BoFormMode.fm_OK_MODE;
                        }
                        else
                        {
                            tempForm.Mode = BoFormMode.fm_VIEW_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Load errors are only reported; there is no bubble event to cancel after
                        // the load.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        tempForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Limits every handler above to forms whose FormTypeEx is "DORBEFEN_CalTemplate", the same
        /// type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
