/*
 * Handles data events of forms whose type is DORBEFEN_RscCalendar. Before add, update and delete,
 * it builds a resource calendar document from the form, lets the document check or prepare the
 * data, and cancels the event with SetBubbleEvent(false) when that fails or throws. Update is
 * split across two events that share the tempForm and tempUdo fields. The before handler freezes
 * the form and fills those fields, and the after handler reuses them, writes the document back and
 * unfreezes the form, so it depends on the before handler having run first. Errors are shown in
 * the status bar and registered with the exception handler.
 */
#region Using

using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Gui.Forms.ProcessForceForm.Calendars.ResourceCalendar;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        { }

        /// <summary>
        /// Runs before the record is added. Turning bubbling off stops the add, both when the
        /// document rejects the data and when any step throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RSCCALENDAR) as IResourceCalendar;
                
                (udo as UIUDOBean).LoadFromForm(form, true);

                // LoadToFormBeforeAdd returns false when the data is not acceptable, and the
                // document's ErrorDescription then gives the message shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // The finally block unfreezes the form on every path, including after an
                // exception.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Clears the resource name user field after an add; any error from this is
                // swallowed.
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch
            { }
        }

        /// <summary>
        /// Unlike add, there is no finally here. On success the form stays frozen so that
        /// OnFormDataUpdateAfter can write the document back before unfreezing it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because the after-update handler needs the
                // same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RSCCALENDAR) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);   
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                // The null check covers a failure that happens before tempForm is first assigned.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo from OnFormDataUpdateBefore. It writes the document back to
        /// the form and unfreezes the form, also on error.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }


            // Only after a successful update is the user asked whether to reschedule. A return
            // value of 1 means the first button, Yes.
            if (businessObjectInfo.ActionSuccess)
            {
                if (Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    // Opens the DORBEFEN_MORSched form and sets both the resource_f and resource_t
                    // fields to this calendar's resource code, so the from and to range is this
                    // one resource.
                    UserDataSources userDataSources = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
                    userDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    userDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }



        }


        /// <summary>
        /// Loads the document without the extra argument and asks CanDelete. A refusal cancels the
        /// delete; otherwise the resource name field is cleared and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RSCCALENDAR) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done before a record is loaded; the work happens in OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_RSCCALENDAR) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(form);

                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // Except in view mode, which is left as it is, the form is put into OK mode after
                // the document writes its values back.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true,ex);
            }
            finally
            {
                form.Freeze(false);
            }



        }



        /// <summary>
        /// Limits this handler to forms of type DORBEFEN_RscCalendar; data events from any other
        /// form type are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
