/*
 * Checks and refreshes calendar template data on the form around its add, update, delete and load
 * events. Each handler builds a calendar template document through the factory and fills it from
 * the form. A "before" handler cancels the event with SetBubbleEvent(false) and shows a status bar
 * error when the document rejects the data or an exception is thrown. Update work is split across
 * two calls: OnFormDataUpdateBefore stores the form and document in the class fields tempForm and
 * tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the before handler having run
 * first for the same update. A "Load" user data source is set to "0" before a load and to "3"
 * after an update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the document checks the data, and cancels the add when
        /// LoadToFormBeforeAdd returns false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the document rejected the form data, and the reason shown
                // comes from tempUdo.ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    // Cancelling the event stops the add from going ahead.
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
                // Runs on every path, so the form is unfrozen even after an exception.
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one writes to the shared fields so that
        /// OnFormDataUpdateAfter can put the document back on the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // There is no finally block here, so when the check passes the form stays frozen
                // until OnFormDataUpdateAfter unfreezes it.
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
                // The field may never have been assigned if the exception happened before the form
                // was read.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any error from adding the source, such as when the form already has it, is
                // ignored so the rest of the handler still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Ends the freeze begun in OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch(Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets the marker to "3" after the update, and ignores any failure.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        /// <summary>
        /// Asks the document whether the record may be deleted, and cancels the delete when
        /// CanDelete returns false or an exception is thrown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                };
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

        /// <summary>
        /// Resets the "Load" marker to "0" before the record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                // Item throws when the source does not exist yet, so it is created with length 5
                // and then set.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a load, rebuilds the document from the form and writes it back, then fixes the
        /// form mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ICalendarTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCalendarTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Any mode other than view becomes OK mode after the refill, while view mode is
                // set again unchanged.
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary> 
        /// Decides if this event handler should be involved in the handling of the calendar template UDO events
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares against the same form type id that is given in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx
                == "DORBEFEN_CalTemplate";
        }
    }
}
