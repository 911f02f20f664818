/*
 * Handles data events for the resource calendar form type: before add, update and delete it builds
 * a resource calendar object from the form and lets that object accept or reject the action. After
 * add and delete it clears the "ORCL_RscNm" user data source. Update is split across two calls
 * that share the tempForm and tempUdo fields. The before-update handler leaves the form frozen on
 * success, and the after-update handler writes the object back, unfreezes the form and can open
 * the scheduling form for that resource.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Commands;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.GUI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler() : base()
        {

        }
        /// <summary>
        /// Validates a new calendar before the add goes through, using a fresh object built from
        /// the current form contents.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oform = businessObjectInfo.CurrentForm;
            try
            {
                oform.Freeze(true);

                var tmpUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceCalendar)
                        as IResourceCalendar;
                (tmpUdo as API.Core.UIUDOBean).LoadFromForm(oform, true);
                // LoadToFormBeforeAdd returning false means the object rejected the data, and its
                // ErrorDescription is shown to the user.
                if (!(tmpUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(oform))
                {
                    StatusBarTools
                        .DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tmpUdo.ErrorDescription);
                    oform.Freeze(false);
                    // Setting the bubble event to false stops the add from going ahead.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception er)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", er.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(er.Message, true, er);
                // Any exception also blocks the add, so a failure here never lets a half-checked
                // record through.
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, so the form is unfrozen whether the add was accepted,
                // rejected or threw.
                oform.Freeze(false);
            }
        }

        /// <summary>
        /// After an add, the "ORCL_RscNm" user data source is emptied, and any error while clearing
        /// it is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx =
                    string.Empty;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the form and the object in fields because OnFormDataUpdateAfter reuses both
        /// instead of rebuilding them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form stays frozen here, since there is no finally block, and
                // OnFormDataUpdateAfter unfreezes it.
                tempForm.Freeze(true);

                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceCalendar)
                        as IResourceCalendar;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools
                        .DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    // On rejection the update will not follow, so the form is unfrozen here.
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception er)
            {
                // The null-conditional covers a failure before tempForm was assigned.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(er.Message, true, er);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the object prepared before the update back to the form, then unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception er)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(er.Message, true, er);
            }

            // Asks only when the update succeeded. MessageBox returns the number of the button
            // pressed, so 1 means the first button, "Yes".
            if ((businessObjectInfo.ActionSuccess) &&
                ConnectionHolder.Application.MessageBox(
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1,
                    Core.Translations.Translation.GetTranslatedMessage("Yes"),
                    Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
            {
                // Opens the "DORBEFEN_MORSched" form with no parameter.
                var _previousMORSchedForm = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null);
                var _dataSources = _previousMORSchedForm.DataSources.UserDataSources;

                // Setting both "resource_f" and "resource_t" to the same code narrows that form's
                // range to the one resource just changed.
                _dataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                _dataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;
            }
        }

        /// <summary>
        /// Blocks the delete when the object built from the form reports through CanDelete that the
        /// calendar cannot be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oform = businessObjectInfo.CurrentForm;
            try
            {
                oform.Freeze(true);

                var tmpUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceCalendar)
                        as IResourceCalendar;
                (tmpUdo as API.Core.UIUDOBean).LoadFromForm(oform);
                if (!tmpUdo.CanDelete())
                {
                    StatusBarTools
                        .DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tmpUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // Only when the delete may proceed is "ORCL_RscNm" cleared, and any error
                        // while clearing it is ignored.
                        oform.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx =
                            string.Empty;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception er)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", er.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(er.Message, true, er);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oform.Freeze(false);
            }
        }

        /// <summary>
        /// Takes no action before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, builds the object from the form and lets LoadToFormAfterLoad write
        /// its values back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oform = businessObjectInfo.CurrentForm;
            try
            {
                oform.Freeze(true);
                var tmpUdo =
                        UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceCalendar)
                            as IResourceCalendar;
                (tmpUdo as API.Core.UIUDOBean).LoadFromForm(oform);
                (tmpUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(oform);

                // View mode is kept as it is. Any other mode is set to OK, so the values just
                // written do not leave the form in a different mode.
                if (oform.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oform.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception err)
            {
                // Load errors are only reported. No bubble event is set here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", err.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                oform.Freeze(false);
            }
        }

        /// <summary>
        /// Routes the events above to this handler only for forms whose type is
        /// "DORBEFEN_RscCalendar".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar");
        }
    }
}
