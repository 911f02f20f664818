/*
 * Handles the add, update, delete and load data events of the resource calendar form. Each handler
 * freezes the form, creates a resource calendar document from the factory and fills it from the
 * form. When validation fails or an exception is thrown, the handler shows an error on the status
 * bar and, in the add, update and delete before-handlers, cancels the event with
 * SetBubbleEvent(false). An update spans two calls that share the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. After a successful update, the
 * user may open the rescheduling form with the calendar's resource already filled in.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufactioringOrderRouting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        
        public ResourceCalendarDataEventHandler()
        {

        }
        /// <summary>
        /// Validates a new calendar before it is added. A false result from LoadToFormBeforeAdd
        /// cancels the add, and the document's ErrorDescription is shown to the user.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // A fresh document is created on every call and is only used for this validation,
                // so nothing from it carries over to OnFormDataAddAfter.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PfRscCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // The error is logged as well as shown, and the add is cancelled so the record is
                // not saved after a failed validation.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);

            }
        }

        /// <summary>
        /// Clears the ORCL_RscNm user data source once the add has run. Any exception from the
        /// lookup or the assignment is swallowed, so a problem with that data source cannot disturb
        /// the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try {
                    form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            } catch { } 
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are kept past this handler because OnFormDataUpdateAfter
                // needs the same form and document. Unlike add and delete, no finally unfreezes
                // the form here: it stays frozen until OnFormDataUpdateAfter, or until an
                // explicit Freeze(false) when validation fails or an error occurs.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PfRscCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The null check covers a failure that happens before any form has been stored in
                // tempForm.
                if (tempForm != null) tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document validated in OnFormDataUpdateBefore back to the form, then releases
        /// the freeze that was left on by that handler.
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
                // The freeze is released on failure too, so an error here cannot leave the form
                // frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }

            //Asking user to reschedule the operations with the new resource calendar.
            if (businessObjectInfo.ActionSuccess && Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
            {
                // The rescheduling form's resource range has the same from and to value, which
                // limits it to this calendar's resource.
                var moForm = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
                var UserDataSources = moForm.DataSources.UserDataSources;
                UserDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                UserDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;
            }
        }


        /// <summary>
        /// Blocks the delete when CanDelete reports that the calendar cannot be removed. Otherwise
        /// it clears ORCL_RscNm before the delete goes ahead, ignoring any exception from that
        /// step.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PfRscCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                            else
                                {
                        try {
                                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                        } catch { }    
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
                form.Freeze(false);

            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// After a record is loaded, builds a document from the form and lets LoadToFormAfterLoad
        /// fill the form from it. Errors are shown and logged, but nothing is cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PfRscCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // OK mode marks the freshly loaded record as unchanged. A form in view mode is
                // left as it is, so it does not become editable.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Only forms of type DORBEFEN_RscCalendar are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";

        }
    }
}
