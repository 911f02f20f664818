/*
 * Validates resource calendar documents on the SAP Business One form of type DORBEFEN_RscCalendar
 * around add, update, delete and load. Each handler builds a resource calendar object from the
 * factory and fills it from the form. Before-handlers cancel the pending action with
 * SetBubbleEvent(false) when a check fails or throws. The update pair shares the tempForm and
 * tempUdo fields, so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run for the
 * same update. The form is frozen while the object is read and written back, to batch screen
 * redraws.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// The attribute and HandleEvent both key on this form type, so events from other forms are
    /// skipped.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds an object from the form, then lets LoadToFormBeforeAdd check it. When that check
        /// returns false, the add is stopped and the object's ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    // Returning false from the bubble stops the add from reaching the database.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a failed check never lets the record
                // through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, so the form never stays frozen after this handler.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an add, clears the ORCL_RscNm user data source. Any error, such as the data source
        /// being absent, is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch
            { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataUpdateAfter reuses this form and object. On
                // success the form stays frozen until that handler unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update and shows the object's ErrorDescription.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // This method has no finally block, so the error path unfreezes the form here.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the object prepared before the update back onto the form, then releases the
            // freeze taken in OnFormDataUpdateBefore.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // The message box returns the 1-based index of the chosen button. Rescheduling is
            // offered only when the update succeeded and the first button, Yes, is picked.
            if (businessObjectInfo.ActionSuccess && CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
            {
                // Opens the DORBEFEN_MORSched form and sets both the from and to resource fields
                // to this calendar's resource, so the range covers that single resource.
                var userds = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;
                userds.Item("resource_f").Value = tempUdo.U_ResourceCode;
                userds.Item("resource_t").Value = tempUdo.U_ResourceCode;
            }
        }

        /// <summary>
        /// CanDelete decides whether the delete proceeds. If it does, the ORCL_RscNm data source is
        /// cleared, and a failure to clear it is ignored.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, the object is read from the form and LoadToFormAfterLoad writes
        /// its values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Writing values switches the form into update mode, so it is reset to OK mode to
                // show no pending change. View mode is left as it is.
                if(form.Mode!= BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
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
            // The exact form type string gates every handler above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
