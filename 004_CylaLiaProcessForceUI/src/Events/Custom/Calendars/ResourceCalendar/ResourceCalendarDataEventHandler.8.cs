/*
 * Handles the add, update, delete and load data events of the resource calendar form, the form
 * type that HandleEvent accepts. Each handler builds a fresh resource calendar document from the
 * factory and fills it from the form. On add and update it checks the document, and on delete it
 * asks whether deletion is allowed. Any failure shows a status bar error and cancels the event
 * with SetBubbleEvent(false). An update is split across two calls: OnFormDataUpdateBefore stores
 * the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them back, so
 * Before must run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The document is created empty and filled from the form. LoadToFormBeforeAdd
                    // returns false when the data is rejected, and the reason is read from
                    // udo.ErrorDescription.
                    IResourceCalendar udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otRscCalendarUDO) as IResourceCalendar;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        form.Freeze(false);
                        // Cancels the add, so the record is not saved.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // Any exception during building or checking the document also cancels the add,
                    // after the error is shown and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on every path, including the rejection branch that already unfroze the
                    // form, so the form is never left frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception exc) { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    // Clears the resource name user data source once the add has run. Any
                    // exception from this lookup or assignment is ignored, so it cannot affect the
                    // add.
                    form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch { }

            }
            catch (Exception exc) { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in the tempForm field because OnFormDataUpdateAfter unfreezes and
                    // refreshes this same form.
                    tempForm = businessObjectInfo.CurrentForm;
                    // This method has no finally block, so the freeze stays on until
                    // OnFormDataUpdateAfter releases it. The exceptions are the
                    // validation-failure branch and the catch below, which release it here.
                    tempForm.Freeze(true);
                    // Kept in the tempUdo field so OnFormDataUpdateAfter can write it back to the
                    // form and read its resource code.
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otRscCalendarUDO) as IResourceCalendar;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // Checked for null because the exception may be raised before a form has been
                    // stored.
                    if (tempForm != null) tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc) { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);    
                }
                catch (Exception exc)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }

                // The question is asked only when the update succeeded, because the && stops
                // early. MessageBox returns the 1-based number of the pressed button, so 1 means
                // the first button, "Yes".
                if (businessObjectInfo.ActionSuccess && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
				{
					// Opens the scheduling form and sets its from and to resource to the same
					// code. For code R1, both resource_f and resource_t become R1, so the range
					// holds just that resource.
					SAPbouiCOM.UserDataSources uds = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;
					uds.Item("resource_f").Value = tempUdo.U_ResourceCode;
					uds.Item("resource_t").Value = tempUdo.U_ResourceCode;
				}
            }
            catch (Exception exc) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IResourceCalendar udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otRscCalendarUDO) as IResourceCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete alone decides whether the delete goes on, and its reason comes
                    // from ErrorDescription.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // The resource name is cleared only when the delete is allowed. Any
                            // exception here is ignored.
                            form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                        }
                        catch { }
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions cancel the delete, the same as a refused CanDelete.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc) { throw; }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception exc) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IResourceCalendar udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otRscCalendarUDO) as IResourceCalendar;

                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Those writes are followed by a switch back to OK mode. View mode is left as
                    // it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    // Load errors are shown and registered, but the load is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc) { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from this form type reach the handlers above. The type matches the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception exc) { throw; }
        }
    }
}
