/*
 * Runs the server-side checks for the calendar template form when a record is added, updated,
 * deleted or loaded. Each handler builds a calendar template object from the factory, fills it
 * from the form, and lets it validate the data or write values back to the form. If a check fails
 * or throws, the error goes to the status bar and SetBubbleEvent(false) stops the data operation.
 * The update handlers share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter. A "Load" user data source on the form is set to "0" before a load
 * and to "3" after an update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Controllers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler() { }

        /// <summary>
        /// Validates a new record before it is saved. The form is frozen during the work, and the
        /// finally block unfreezes it on every path, including the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_CalendarTemplate) as ICalendarTemplate;
                (obj as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the object rejects the data, and its
                // ErrorDescription is then shown to the user.
                if (!(obj as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", obj.ErrorDescription);
                    form.Freeze(false);

                    // Returning false through the bubble flag cancels the add, so nothing is
                    // written.
                    SetBubbleEvent(false);
                    return;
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

        /// <summary>
        /// Validates an update and keeps the form and object in tempForm and tempUdo for
        /// OnFormDataUpdateAfter. There is no finally block, so on success the form stays frozen
        /// until the after-update handler unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_CalendarTemplate) as ICalendarTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    // Cancels the update; the form was unfrozen just above because no later
                    // handler will do it.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exeception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exeception.Message);
                ExceptionHandler.RegisterError(exeception.Message, true, exeception);
                SetBubbleEvent(false);
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back into the form and releases the
        /// freeze set there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Creates the "Load" source with size 1. Any error from Add, such as when the
                    // source already exists, is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // Unfreezes the form here as well, so it does not stay locked when LoadToForm
                    // fails.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Marks the form as finished with the update; errors are ignored like the Add
                    // above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the object whether the loaded record may be deleted, and cancels the delete when
        /// CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_CalendarTemplate) as ICalendarTemplate;
                (obj as UIUDOBean).LoadFromForm(form);
                if (!obj.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", obj.ErrorDescription);
                    SetBubbleEvent(false);

                    return;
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
                // Unfreezes the form on every path, including the early return after a refused
                // delete.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before a record loads. If reading the item throws because the
        /// source is missing, the source is created with size 5 and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Fills a fresh object from the form's loaded data and writes it back, so the object's
        /// values replace what the form shows.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_CalendarTemplate) as ICalendarTemplate;
                (obj as UIUDOBean).LoadFromForm(form);
                (obj as UIUDOBean).LoadToForm(form);

                // A form in any mode other than view is set to OK mode, so the reload does not
                // leave it marked as changed; view mode stays as it is.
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Lets this handler act only on forms whose type matches the one named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }

    }
}
