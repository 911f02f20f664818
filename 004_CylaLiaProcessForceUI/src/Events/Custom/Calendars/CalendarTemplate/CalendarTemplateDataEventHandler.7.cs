/*
 * Runs validation and reload logic for SAP Business One form data events (add, update, delete,
 * load) on the "DORBEFEN_CalTemplate" form. Each handler freezes the form, builds a calendar
 * template object through UdoFactoryClass, and copies the form's values into it with LoadFromForm.
 * A failed check shows a status-bar error and cancels the event with SetBubbleEvent(false).
 * Update-before stores the form and object in tempForm and tempUdo, and update-after reuses them,
 * so the two must run in that order for the same form. A "Load" user data source is set to "0"
 * before a load and to "3" after an update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        [Log(AttributePriority = 1)]
        public CalendarTemplateDataEventHandler()
        { }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false. Freeze(false) runs on the
        /// failure path and again in finally, which also unfreezes after an exception, so every
        /// path leaves the form unfrozen.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oCalendarTemplate) as ICalendarTemplate;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        currentForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex1.Message);
                    ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                    // SetBubbleEvent(false) stops the add from going ahead after any exception in
                    // building or checking the object, not only after a failed check.
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // The bare throw passes outer failures, such as reading CurrentForm, up to the
                // caller with their stack trace kept.
                throw;
            }
        }

        /// <summary>
        /// Unlike the other before-handlers, this one keeps the form and object in the tempForm and
        /// tempUdo fields. On success it leaves the form frozen; OnFormDataUpdateAfter unfreezes it
        /// once it has reloaded the form.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oCalendarTemplate) as ICalendarTemplate;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        // Update-before has no finally block, so on the validation-failed path
                        // this is its only unfreeze. If an exception is thrown, the catch block
                        // below unfreezes the form.
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex1.Message);
                    ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                    SetBubbleEvent(false);
                    // tempForm can still be null here if the exception came from its first
                    // assignment and no earlier update had set it.
                    if (tempForm != null)
                        tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Precondition: OnFormDataUpdateBefore must already have filled tempForm and tempUdo for
        /// this form. This handler builds no new object; it pushes the stored one back into the
        /// form and then unfreezes it.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch ignores a failed Add, for example when load-before has
                    // already created "Load". The failure is ignored so that the reload below
                    // still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex1)
                {
                    // The form is unfrozen on both the success and error paths because
                    // update-before left it frozen.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex1.Message);
                    ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                }
                try
                {
                    // After the reload, "Load" is set to "3". Load-before sets it back to "0" for
                    // the next load.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletion is cancelled when CanDelete returns false. Unlike add and update, this path has
        /// no explicit unfreeze; the finally block does it.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oCalendarTemplate) as ICalendarTemplate;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex1.Message);
                    ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before SAP loads the record. If Item("Load") throws, for example
        /// because the source does not exist yet, the catch creates it and then sets the value.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    // The length here is 5, while update-after uses 1. Whichever handler first
                    // creates "Load" on a form fixes its length.
                    currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, its values pass through the object and back into the form with
        /// LoadFromForm and then LoadToForm, so the form shows what the object produces from them.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oCalendarTemplate) as ICalendarTemplate;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                    // Any mode other than view, such as add or update after the reload, is set to
                    // OK mode. View mode is assigned again unchanged.
                    if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                        currentForm.Mode = BoFormMode.fm_OK_MODE;
                    else
                        currentForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                catch (Exception ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex1.Message);
                    ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits these handlers to the form type named in the EnableEvent attribute; for every
        /// other form type this returns false.
        /// </summary>
        [Log(AttributePriority = 1)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
