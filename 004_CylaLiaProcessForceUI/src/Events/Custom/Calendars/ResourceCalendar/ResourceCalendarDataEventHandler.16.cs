/*
 * Handles data events for the form type checked in HandleEvent, connecting each add, update,
 * delete and load to a resource calendar document made by the factory. Before an add or update,
 * the document is filled from the form and asked to prepare it. A false result or an exception
 * shows a status bar error and clears the bubble flag so the action stops. An update is split
 * across two handlers that share tempForm and tempUdo: the before handler freezes the form and
 * leaves it frozen on success, and the after handler writes the document back, unfreezes it, and
 * after a successful save offers to open the scheduling form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Messages;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try block so that the finally block can always unfreeze
            // it.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document with an empty key is made for each event, and the as cast gives
                // null if the factory returns another type.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                udo.LoadFromForm(form, true);
                // A false result means the document rejected the form data, and its
                // ErrorDescription then becomes the status bar message.
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        udo.ErrorDescription);
                    form.Freeze(false);
                    // Clearing the bubble flag stops SAP Business One from carrying out the add.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The ORCL_RscNm user data source is emptied after the add, and any error here is
                // swallowed so it cannot affect the add that has already finished.
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields for OnFormDataUpdateAfter, and because there is no
                // finally block, the form stays frozen after success until that handler unfreezes
                // it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                tempUdo.LoadFromForm(tempForm, true);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // The null-conditional call covers a tempForm that was never assigned.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This relies on tempUdo and tempForm from the before handler of the same update.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
            }

            // This runs even if the reload above failed, and only a successful save leads to the
            // prompt.
            if (businessObjectInfo.ActionSuccess)
            {
                // MessageBox returns the 1-based index of the clicked button with button 1 as the
                // default, so 1 means Yes.
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"),
                    1,
                    Translation.GetTranslatedMessage("Yes"),
                    Translation.GetTranslatedMessage("No"),
                    "") == 1)
                {
                    var form = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null);
                    var udss = form.DataSources.UserDataSources;
                    // Both resource_f and resource_t get the same code, so a calendar with code R1
                    // sets both to R1.
                    udss.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    udss.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                udo.LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled and the document's
                // ErrorDescription is shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // ORCL_RscNm is cleared only when the delete is allowed, and any error
                        // from it is ignored.
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                udo.LoadFromForm(form);
                udo.LoadToFormAfterLoad(form);

                // View mode is left as it is, and any other mode is set to OK so the record shows
                // as unchanged after the values written by LoadToFormAfterLoad.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are reported, but the bubble flag is left unchanged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match, so only events from the DORBEFEN_RscCalendar
            // form type reach the handlers above.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar");
        }
    }

}
