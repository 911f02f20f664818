/*
 * Handles data events for "DORBEFEN_RscCalendar" forms by building a resource calendar object from
 * the form and checking it before an add, update or delete. When a check fails or an exception
 * occurs, each before-handler shows the error on the status bar and calls SetBubbleEvent(false),
 * so the action does not go ahead. An update spans two calls that share the tempUdo and tempForm
 * fields: the before-handler fills them and leaves the form frozen when the check passes, and the
 * after-handler writes the object back to the form and unfreezes it. After a successful update,
 * the user can open the "DORBEFEN_MORSched" form with the resource code already filled in.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DefaultForms.Interfaces.Services;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Accessors;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Fills a new resource calendar object from the form, with the extra true flag, and lets
        /// LoadToFormBeforeAdd decide whether the add may go ahead. A false result shows the
        /// object's ErrorDescription and cancels the add. The finally unfreezes the form on every
        /// path.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            IResourceCalendar tempUDO = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptResourceCalendar) as IResourceCalendar;
                (tempUDO as API.Core.UIUDOBean).LoadFromForm(form, true);

                if (!(tempUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUDO.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Cancelling here means an exception during loading or the check never lets the
                // add continue.
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Clears the "ORCL_RscNm" user data source after an add. Any error, such as a missing data
        /// source, is swallowed and the user sees nothing.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch
            { }
        }

        /// <summary>
        /// Shared by OnFormDataUpdateBefore and OnFormDataUpdateAfter. The after-handler uses
        /// whatever the most recent before-handler stored, so the two must run in that order for
        /// the same form.
        /// </summary>
        IResourceCalendar tempUdo = null;
        Form tempForm = null;

        /// <summary>
        /// When LoadToFormBeforeUpdate succeeds, the form stays frozen because no finally unfreezes
        /// it here. OnFormDataUpdateAfter is the call that releases it.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptResourceCalendar) as IResourceCalendar;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The null check stops the catch from throwing again if no form has been stored in
                // the field yet.
                if (tempForm != null)
                    tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Writes the stored object back to the stored form and unfreezes it. Errors here are
        /// reported and registered, but SetBubbleEvent is not called.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            
            // Runs only when the update succeeded. MessageBox returns the number of the pressed
            // button, so 1 means the first button, "Yes". That answer opens the schedule form and
            // sets both "resource_f" and "resource_t" to the same resource code.
            if (businessObjectInfo.ActionSuccess)
              if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"),1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "")==1)
                {
                    var UserDataSources = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;
                    UserDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    UserDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;

                }
        }
        /// <summary>
        /// Unlike add and update, this fills the object without the true flag and relies on
        /// CanDelete. A refusal shows the reason and cancels the delete. An allowed delete clears
        /// "ORCL_RscNm", and any error doing so is ignored.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar tempUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptResourceCalendar) as IResourceCalendar;
                (tempUDO as API.Core.UIUDOBean).LoadFromForm(form);
                if (tempUDO.CanDelete() == false)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUDO.ErrorDescription);
                    SetBubbleEvent(false);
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
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Rebuilds the object from the loaded form and lets LoadToFormAfterLoad write back to it.
        /// The form is then set to OK mode, unless it is in view mode, which is left unchanged.
        /// Errors are shown but nothing is cancelled, and the finally always unfreezes the form.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar tempUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptResourceCalendar) as IResourceCalendar;
                (tempUDO as API.Core.UIUDOBean).LoadFromForm(form);
                (tempUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Accepts only forms whose FormTypeEx equals "DORBEFEN_RscCalendar", the same form type
        /// named in the EnableEvent attribute.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
