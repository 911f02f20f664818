/*
 * Handles the data events of the resource calendar form (add, update, delete and load). Each
 * handler builds a fresh resource calendar document from the factory and fills it from the form
 * with LoadFromForm. It then runs a step-specific check or write-back, and a failed check shows a
 * translated error and cancels the event with SetBubbleEvent(false). Update is the only action
 * split across two calls: the before-handler keeps the form and document in tempForm and tempUdo,
 * and the after-handler reuses them, so OnFormDataUpdateBefore must run first. Most steps freeze
 * the form while fields change.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;
using static CylaLia.Core.UI.Tools.StatusBarTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// Before an add, the document is filled from the form with its second argument true, and
        /// LoadToFormBeforeAdd may adjust the form. A false result from it cancels the add with the
        /// document's ErrorDescription as the message. The finally unfreezes the form on every
        /// path, including the failure path that has already unfrozen it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IResourceCalendar tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(frm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    frm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the ORCL_RscNm user data source once the add has happened. Any exception is
        /// swallowed, so the finished add is never reported as failed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // There is no finally here. The form stays frozen on success and is unfrozen in
                // OnFormDataUpdateAfter. If an exception is thrown, it is unfrozen in the catch.
                tempForm.Freeze(true);
                // The document goes into tempUdo rather than a local, so OnFormDataUpdateAfter can
                // write this same document back to the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The ?. skips unfreezing when tempForm has never been assigned.
                tempForm?.Freeze(false);
                DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses tempUdo and tempForm left by OnFormDataUpdateBefore. LoadToForm writes the document
        /// back, and the handler releases the freeze left on after a successful before-step.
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
                DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // This runs only when the update succeeded, even if the write-back above failed. A
            // reply of 1 (the Yes button) opens the DORBEFEN_MORSched form. Both the resource_f
            // and resource_t bounds are set to the same resource code, which narrows that form to
            // this one resource.
            if (businessObjectInfo.ActionSuccess)
                if (ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    var frm = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null);
                    var dsFrm = frm.DataSources.UserDataSources;
                    dsFrm.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    dsFrm.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);
                // LoadFromForm is called here without the second argument used in the add and
                // update handlers.
                IResourceCalendar tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(frm);

                // CanDelete on the loaded document decides the outcome. A refusal cancels the
                // delete; otherwise ORCL_RscNm is cleared before the delete goes ahead, and a
                // failure while clearing it is ignored.
                if (!tempUdo.CanDelete())
                {
                    DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        frm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IResourceCalendar tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(frm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(frm);

                // Puts the form in OK mode, marking the loaded record as unchanged. View mode is
                // left as it is.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts these handlers to forms whose FormTypeEx equals DORBEFEN_RscCalendar
            // exactly, using C#'s case-sensitive ordinal string comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
