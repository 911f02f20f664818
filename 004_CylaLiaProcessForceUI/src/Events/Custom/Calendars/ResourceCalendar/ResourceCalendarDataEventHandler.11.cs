/*
 * Handles the business-data events of the resource calendar form. Before an add, update or delete
 * it builds a resource calendar object from the form's current values and lets that object
 * validate the form, cancelling the event and showing its error description when the check fails.
 * After a load or update it writes the object's data back into the form. tempForm and tempUdo
 * carry the form and object from the update-before handler to the update-after handler, so the
 * after handler depends on the before handler having run for the same update.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.MachineResourceScheduling;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
            : base()
        { }

        /// <summary>
        /// The second argument to LoadFromForm is true here and in the update handler, but not in
        /// the delete or load handlers. A false result from LoadToFormBeforeAdd, or any exception,
        /// shows the add error and stops the add through SetBubbleEvent(false). The finally block
        /// thaws the form on every path, including the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the object reads and writes its
                    // fields.
                    form.Freeze(true);
                    var appForm = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCalendar) as IResourceCalendar;
                    (appForm as UIUDOBean).LoadFromForm(form, true);

                    if (!(appForm as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (appForm as IUDOBean).ErrorDescription);
                        form.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            { throw; }
        }

        /// <summary>
        /// Runs after the add. It empties the ORCL_RscNm user data source, and the empty catch
        /// means a form without that source still completes the event.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                #region Clear ORCL_RscNm
                try
                {
                    form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch { }
                #endregion
            }
            catch (Exception ex)
            { throw; }
        }

        /// <summary>
        /// Unlike the add handler, this has no finally block, so after a successful check the form
        /// stays frozen. OnFormDataUpdateAfter reads tempForm and tempUdo and thaws it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCalendar) as IResourceCalendar;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // tempForm can still be null if reading CurrentForm was what failed.
                    if (tempForm != null)
                        tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            { throw; }
        }
        /// <summary>
        /// Writes tempUdo back into tempForm, then thaws the form on both the success and error
        /// paths. An error here is only reported, because the update has already happened. When the
        /// update succeeded, a Yes/No box asks whether to reschedule.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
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

                // MessageBox returns the number of the button pressed, so 1 means the first
                // button, "Yes". A failed update skips the question entirely.
                if (businessObjectInfo.ActionSuccess)
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                    {
                        // Opens the DORBEFEN_MORSched form and fills its resource range fields.
                        var udsc = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
                        // Setting both resource_f and resource_t to the same code limits the range
                        // to the one resource whose calendar changed. For example, code R01 gives
                        // the range R01 to R01.
                        udsc.Item("resource_f").Value = tempUdo.U_ResourceCode;
                        udsc.Item("resource_t").Value = tempUdo.U_ResourceCode;
                    }
            }
            catch (Exception ex)
            { throw; }
        }

        /// <summary>
        /// Asks the object built from the form whether the calendar can be deleted. A refusal shows
        /// the object's error description and cancels the delete. ORCL_RscNm is cleared only when
        /// the delete is allowed to go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var appForm = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCalendar) as IResourceCalendar;
                    (appForm as UIUDOBean).LoadFromForm(form);
                    if (!(appForm as IUDOBean).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (appForm as IUDOBean).ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        #region Clear ORCL_RscNm
                        try
                        {
                            form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                        }
                        catch { }
                        #endregion
                    } 
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            { throw; }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            { throw; }
        }

        /// <summary>
        /// Fills the form from the loaded record through LoadToFormAfterLoad. Errors are reported
        /// but do not cancel the load, and the finally block always thaws the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var appForm = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCalendar) as IResourceCalendar;
                    (appForm as UIUDOBean).LoadFromForm(form);
                    (appForm as UIUDOBean).LoadToFormAfterLoad(form);

                    // Forms in view mode keep that mode. Any other form is set to OK mode so that
                    // the values written during the load are not seen as unsaved changes.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = (SAPbouiCOM.BoFormMode.fm_OK_MODE);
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
            catch (Exception ex)
            { throw; }
        }

        /// <summary>
        /// The match is exact, case-sensitive string equality on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_RscCalendar are handled by this class.
            bool level1 = businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
            return level1;
        }
    }
}
