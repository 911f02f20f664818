/*
 * Handles data events of the SAP Business One form "DORBEFEN_RscCalendar" by building a
 * resource-calendar document from the form through the UDO factory. Before add, update and delete,
 * the document is validated, and a failed check shows its ErrorDescription and cancels the event
 * with SetBubbleEvent(false). After a load, the document's values are written back to the form. An
 * update spans two events that must run in order: the before handler stores the form and document
 * in the shared tempForm and tempUdo fields, and the after handler reuses them. HandleEvent limits
 * all of this to the one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into a new document and lets LoadToFormBeforeAdd decide whether the add
        /// may go on. If it returns false, the add is cancelled. The finally block unfreezes the
        /// form on every path, including the early returns.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);

                // A local document is used here, so the update fields tempForm and tempUdo are
                // left untouched by an add.
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCE_CALENDAR) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(currentForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    currentForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Clears the resource-name user data source after an add. Any exception, such as
                // the data source not existing on the form, is swallowed so it cannot disturb the
                // completed add.
                currentForm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }

        /// <summary>
        /// Unlike the add handler, this keeps the form and document in fields and leaves the form
        /// frozen when validation passes. OnFormDataUpdateAfter then uses both and unfreezes the
        /// form, so that handler must follow this one.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCE_CALENDAR) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // The null-conditional guards the case where the failure happened before tempForm
                // was first assigned.
                tempForm?.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Writes the values of the document built in OnFormDataUpdateBefore back to the stored
        /// form, then ends the freeze begun there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Runs only when the update itself succeeded. MessageBox returns the 1-based index of
            // the pressed button, so 1 means the user chose "Yes".
            if (businessObjectInfo.ActionSuccess)
                if (Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    var schedForm = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null);
                    var ds = schedForm.DataSources.UserDataSources;
                    // Setting the from and to resource to the same code limits the opened
                    // scheduling form to this one resource.
                    ds.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    ds.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
        }

        /// <summary>
        /// Delete uses CanDelete on the loaded document instead of a LoadToForm check. The
        /// resource-name field is cleared only when the delete is allowed to proceed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCE_CALENDAR) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(currentForm);

                if (!tempUdo.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        currentForm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCE_CALENDAR) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(currentForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(currentForm);
                // LoadToFormAfterLoad writes values into the form, so the mode is reset to OK
                // afterwards. A form in view mode keeps that mode.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for the exact form type string, so the handler ignores events from
        /// every other form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar");
        }
    }
}
