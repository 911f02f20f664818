/*
 * Keeps a resource calendar form in step with a resource calendar document during the add, update,
 * delete and load data events, and blocks those actions when the document's checks fail. Each
 * handler creates a new document from the factory, fills it from the form and runs one document
 * check. On a failed check or an exception it shows a status-bar error and calls
 * SetBubbleEvent(false) to cancel the action. Update runs across two events: the before-handler
 * stores the form and document in tempForm and tempUdo, and the after-handler reuses them.
 * HandleEvent limits all of this to forms with one exact type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form; IResourceCalendar resourceCalendarDoc;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads and writes it, and the finally
                // block unfreezes it on every path.
                form.Freeze(true);
                resourceCalendarDoc =
                    UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.RscCalendar) as IResourceCalendar;
                resourceCalendarDoc.LoadFromForm(form, true);
                // A false result means the check failed. ErrorDescription holds the reason, and
                // cancelling the bubble stops the add.
                if (!resourceCalendarDoc.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resourceCalendarDoc.ErrorDescription);
                    form.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Clears this user data source once the record has been added. Any exception here
                // is ignored, so a form without this source is not affected.
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are kept in instance members because OnFormDataUpdateAfter
                // reads them. That handler depends on this one having run first for the same form.
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form stays frozen after this method returns.
                // OnFormDataUpdateAfter unfreezes it.
                tempForm.Freeze(true);
                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.RscCalendar) as IResourceCalendar;
                tempUdo.LoadFromForm(tempForm, true);
                // When the check fails, the form is unfrozen here because no finally block does
                // it.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
                // tempForm can be null when reading CurrentForm or an earlier step threw, so it is
                // unfrozen only if it was set.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document state from before the update back onto the form, then
                // releases the freeze held since the update began.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            // The prompt appears only when the update succeeded. It still appears if reloading the
            // form above threw. Button 1 is the first button, "Yes".
            if (businessObjectInfo.ActionSuccess &&
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1,
                    Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
            {
                var reschedulingForm = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null);
                var userDataSources = reschedulingForm.DataSources.UserDataSources;
                // The from and to fields get the same resource code, so the rescheduling range
                // covers only this resource.
                userDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                userDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form; IResourceCalendar resourceCalendarDoc;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                resourceCalendarDoc =
                    UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.RscCalendar) as IResourceCalendar;
                // Unlike add and update, no second argument is passed to LoadFromForm here.
                resourceCalendarDoc.LoadFromForm(form);
                // If deletion is not allowed, the delete is cancelled with the document's reason.
                // Otherwise the same user data source is cleared before the delete goes ahead.
                if (!resourceCalendarDoc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", resourceCalendarDoc.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var resourceCalendarDoc = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.RscCalendar) as IResourceCalendar;
                resourceCalendarDoc.LoadFromForm(form);
                resourceCalendarDoc.LoadToFormAfterLoad(form);
                // After loading, any mode other than view mode is set to OK mode, so the form
                // shows no pending changes. View mode is left as it is so the form stays
                // read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            // Only forms whose FormTypeEx matches this exact string are handled. All other forms
            // give false.
            result = businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
            return result;
        }
    }
}
