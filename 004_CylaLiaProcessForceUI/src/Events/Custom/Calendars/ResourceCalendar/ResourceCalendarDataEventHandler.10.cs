/*
 * Handles the data events of the form whose type is "DORBEFEN_RscCalendar", using a resource
 * calendar object built by UdoFactoryClass and filled from the form. Before add, update and
 * delete, that object checks the form's data; a failed check shows its ErrorDescription on the
 * status bar and the event is cancelled through SetBubbleEvent(false). The update-before handler
 * keeps its form and object in the tempForm and tempUdo fields, and the update-after handler
 * reuses them. This means an update-after only works on state left by the update-before call that
 * preceded it. After a load, the object refreshes the form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;

    using SAPbouiCOM;

    using System;

    using Connection = CylaLia.Core.Connection;
    using Tools = CylaLia.Core.UI.Tools;

    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the form into a new calendar object, passing true, then lets LoadToFormBeforeAdd
        /// decide whether the add may go on; a false result blocks the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceCalendar) as IResourceCalendar;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                // Any exception is shown to the user, registered with the exception handler and
                // also blocks the add, so a half-checked record is never added.
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);

                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);

                this.SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, so the form is never left frozen, even after an exception.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the "ORCL_RscNm" user data source after an add. The empty catch keeps a failure
        /// here, such as the source not existing on the form, from disturbing the completed add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch { }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the form and object in fields for OnFormDataUpdateAfter. On success the form
        /// stays frozen until that handler unfreezes it; on a failed check or an exception it is
        /// unfrozen here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceCalendar) as IResourceCalendar;

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                // The null check covers an exception thrown before any form was stored in the
                // field.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }

                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);

                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);

                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes tempUdo back into tempForm and releases the freeze taken in
        /// OnFormDataUpdateBefore; errors are reported but not rethrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);

                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            // Reached even if LoadToForm failed, so the reschedule prompt depends only on whether
            // the update itself succeeded.
            if (businessObjectInfo.ActionSuccess)
            {
                // MessageBox returns the 1-based index of the pressed button, so 1 means the first
                // button, "Yes"; the default button is also 1.
                if (Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No")) == 1)
                {
                    var schedForm = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
                    var schedUDS = schedForm.DataSources.UserDataSources;
                    // Setting both "resource_f" and "resource_t" to the same code limits the
                    // scheduling form to this single resource; for example, code R01 gives the
                    // range R01 to R01.
                    schedUDS.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    schedUDS.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
        }

        /// <summary>
        /// Loads the form into a new object, without the true flag used for add and update, and
        /// asks CanDelete. A refusal shows the reason and blocks the delete; otherwise "ORCL_RscNm"
        /// is cleared before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceCalendar) as IResourceCalendar;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
            catch (Exception exc)
            {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);

                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);

                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Has no load-before work; the empty try only rethrows.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the calendar object from the newly loaded form and lets LoadToFormAfterLoad
        /// fill in the rest. Errors are reported without being rethrown, so the load itself stands.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceCalendar) as IResourceCalendar;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode other than view is forced to OK, so the freshly loaded record does
                    // not appear to have pending changes; view mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);

                    Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the "DORBEFEN_RscCalendar" form type, so the handlers above act on
        /// no other form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception exc)
            { throw; }
        }
    }
}
