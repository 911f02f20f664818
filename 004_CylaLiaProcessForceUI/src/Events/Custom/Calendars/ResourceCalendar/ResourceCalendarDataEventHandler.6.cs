/*
 * Handles the data events (add, update, delete, load) of the resource calendar form whose type
 * HandleEvent matches. Each before-event builds a fresh IResourceCalendar document from the form,
 * lets it check or adjust the form, and cancels the event with SetBubbleEvent(false) when that
 * fails. Update is split across two events that share the tempUdo and tempForm fields: the
 * before-event stores them and leaves the form frozen, and the after-event reloads the form,
 * unfreezes it and may open a rescheduling form for the same resource.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UIExtensions;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// The same form-type key is compared in HandleEvent, so events from any other form type are
    /// not handled.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a record is added. A new document is filled from the form, with true as the
        /// second argument, and then LoadToFormBeforeAdd decides whether the add may go on. A false
        /// result shows the document's ErrorDescription and cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing holds back redraw while the form is read and rewritten; the finally
                    // block unfreezes it on every path, success or exception.
                    form.Freeze(true);
                    IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCalendar);
                    udo.OA().LoadFromForm(form, true);
                    if (!udo.OA().LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        form.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // A thrown error is shown, registered and then cancels the add, so an
                    // exception never lets the record be saved.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    if (form != null) form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After an add, the ORCL_RscNm user data source is cleared; an error from this is
        /// swallowed, so the add's outcome is not affected.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch { }

            }
            catch (System.Exception ex)
            {
                throw;
            }

            
        }

        /// <summary>
        /// Shared by the two update handlers: OnFormDataUpdateAfter uses whatever document and form
        /// the latest OnFormDataUpdateBefore stored.
        /// </summary>
        private IResourceCalendar tempUdo = null;
        private Form tempForm = null;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    // There is no finally here: after a successful check the form stays frozen
                    // until OnFormDataUpdateAfter unfreezes it, and only the failure paths
                    // unfreeze it in this method.
                    tempForm.Freeze(true);
                    tempUdo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCalendar);
                    tempUdo.OA().LoadFromForm(tempForm, true);
                    // Same check as for an add, but through LoadToFormBeforeUpdate; false cancels
                    // the update.
                    if (!tempUdo.OA().LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    if (tempForm != null) tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }            
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {

                    // Writes the document prepared before the update back into the stored form,
                    // then unfreezes it; errors are reported but not rethrown.
                    tempUdo.OA().LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                // The prompt is only shown when the update succeeded. MessageBox returns the
                // number of the button pressed, so 1 means the first button, labelled with the
                // "Yes" translation.
                if (businessObjectInfo.ActionSuccess && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    // The other form is opened through the dispatcher with a null argument, and
                    // its user data sources are filled directly.
                    var items = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;

                    // From and to are both set to the calendar's resource code, so the range
                    // covers just this one resource.
                    items.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    items.Item("resource_t").Value = tempUdo.U_ResourceCode;                        
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }         
        }

        /// <summary>
        /// Before a delete, the document is loaded from the form without the second argument, and
        /// CanDelete gates the delete. A refusal shows ErrorDescription and cancels the event; only
        /// an allowed delete clears ORCL_RscNm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCalendar);
                    udo.OA().LoadFromForm(form);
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
                        catch { }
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
                    if (form != null) form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done before a record loads; all load handling is in OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (System.Exception ex)
            {
                throw;
            }            
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and LoadToFormAfterLoad
        /// writes its results back to the form. Load errors are shown and registered but do not
        /// cancel anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCalendar);
                    udo.OA().LoadFromForm(form);
                    udo.OA().LoadToFormAfterLoad(form);
                    // Any mode but view mode is set to OK mode, while view mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    if (form != null) form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }            
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals the form key exactly; an event from any other
        /// form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bool isMine = businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
                return isMine;
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
