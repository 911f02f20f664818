/*
 * Handles the data events of the resource calendar form in SAP Business One by routing add,
 * update, delete and load through a resource calendar business object newly created by
 * UdoFactoryClass. Each "before" handler freezes the form, copies the form's values into the
 * object and lets it validate. On refusal or error it shows a translated status-bar message and
 * cancels the event with SetBubbleEvent(false). Update is split over two calls that share class
 * members: the before step leaves the form frozen on success, and the after step writes the object
 * back, unfreezes it and may open the scheduling form. HandleEvent limits all of this to one form
 * type.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
	[EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public ResourceCalendarDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before an add is saved. The form's values go into a new object through
        /// LoadFromForm(tempForm, true). LoadToFormBeforeAdd returning false refuses the add, and
        /// the object's ErrorDescription gives the reason shown to the user.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These locals shadow the class members of the same names, so the add path shares no
            // state with the update handlers.
            Form tempForm = null;
            IResourceCalendar tempUdo = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraw while the object reads and rewrites form items; the
                    // finally below releases it on every path of the inner block.
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoResourceCalendar) as IResourceCalendar;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                           tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        // Cancelling the event stops SAP from continuing the add, so nothing is
                        // saved.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // The exception is recorded as well as shown, and the add is then cancelled
                    // just as for a validation refusal.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // After a successful add this user data source is cleared; if the form has no
                    // ORCL_RscNm source the error is ignored and the add still stands.
                    tempForm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch
                {
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// First half of the update. Form and object are stored in class members rather than locals
        /// so that OnFormDataUpdateAfter reuses this same object. On success the form is left
        /// frozen and only the after handler releases it. On refusal or error it is unfreezes here
        /// and the update is cancelled.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoResourceCalendar) as IResourceCalendar;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);

                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    // The null check covers a failure that happens before any form was ever stored
                    // in the member.
                    if (tempForm != null)
                        tempForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Second half of the update. It relies on OnFormDataUpdateBefore having run first, because
        /// the form and object are read from the members and not refreshed here. The object's
        /// values are written back and the freeze left by the before step is released.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    // A failed write-back is unfrozen and reported, but it does not stop the
                    // reschedule prompt below.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                // The prompt is offered only when SAP reports that the update itself succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    // MessageBox returns the 1-based number of the pressed button, with button 1
                    // as default, so 1 means the translated "Yes". The empty third caption leaves
                    // two buttons.
                    if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                    {
                        // Opens the form dispatched as DORBEFEN_MORSched with no argument and sets
                        // both resource_f and resource_t to the updated calendar's resource code.
                        UserDataSources userDataSources = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
                        userDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                        userDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;

                    }

                }

            }
            catch (System.Exception e)
            {
                throw;
            }

        }

        /// <summary>
        /// Before a delete the object decides through CanDelete. LoadFromForm is called here
        /// without the second argument that the add and update paths pass.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IResourceCalendar TempBean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoResourceCalendar) as IResourceCalendar;
                    (TempBean as API.Core.UIUDOBean).LoadFromForm(tempForm);
                    if (!TempBean.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", TempBean.ErrorDescription);
                        // A refused delete is cancelled and the record stays.
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // ORCL_RscNm is cleared only when deletion is allowed; a form without
                            // that source is tolerated.
                            tempForm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                        }
                        catch
                        {
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unfreezes whether the delete was allowed, refused or failed.
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing happens before a load, so the load always proceeds.
        /// </summary>
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }


        }

        /// <summary>
        /// After a record loads, the object is rebuilt from the form and LoadToFormAfterLoad writes
        /// its values back. Errors are shown and recorded, but the load is not cancelled because
        /// SetBubbleEvent is never called here.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IResourceCalendar TempBean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoResourceCalendar) as IResourceCalendar;
                    (TempBean as API.Core.UIUDOBean).LoadFromForm(tempForm);
                    (TempBean as API.Core.UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // Writing values into items can switch the form to update mode. Forcing OK
                    // mode marks the freshly loaded record as unchanged, while a form in view mode
                    // keeps its mode.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE) tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }


        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events of form type DORBEFEN_RscCalendar reach the handlers above; the
                // string comparison is exact and case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
