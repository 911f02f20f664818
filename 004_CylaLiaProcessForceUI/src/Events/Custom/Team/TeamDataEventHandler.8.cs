/*
 * Hooks the data events of forms whose type is "DORBEFEN_Team" and passes the form's contents
 * through a team document object. Before add or update, the form is read into a fresh object, and
 * its validation result decides whether the event goes on. Errors are shown on the status bar and
 * cancel the event. After an update, the object saved before the update is written back to the
 * form. After a load, the form is refreshed the same way. Update-before must run ahead of
 * update-after, because the two share tempForm and tempTeamUdo.
 */
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.ExceptionSupporting.eBalSupport;
using CylaLia.ProcessForce.Logging.Logger;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler()
        {

        }
        [LogException(InternalCategory = LogCategory.DebuggerStepInto, LogWarning = eBalProxy.IsEnabled)]
        [LogThread(InternalCategory = LogCategory.DebuggerStepInto, LogCallDuration = eBalProxy.IsEnabled)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // The factory is called with an empty code and the team object type. The result is
            // cast with "as" to ITeam and then to UIUDOBean, so the factory must return a type
            // that implements both.
            var bean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptTeam) as ITeam;
            (bean as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd is passed on as the bubble flag, so
                // returning false stops the add without showing an error here.
                SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception exc)
            {
                // Any exception in the pre-add step shows a translated message plus the exception
                // text, then cancels the event with that text.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exc.Message}",
                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, exc.Message);
            }
        }

        [LogException(InternalCategory = LogCategory.DebuggerStepInto, LogWarning = eBalProxy.IsEnabled)]
        [LogThread(InternalCategory = LogCategory.DebuggerStepInto, LogCallDuration = eBalProxy.IsEnabled)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // These three user data sources are cleared after a successful add. A missing
                // source, or any other failure, is swallowed so that the add is not affected.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (System.Exception)
            { }
        }


        [LogException(InternalCategory = LogCategory.DebuggerStepInto, LogWarning = eBalProxy.IsEnabled)]
        [LogThread(InternalCategory = LogCategory.DebuggerStepInto, LogCallDuration = eBalProxy.IsEnabled)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and the loaded object are kept in fields rather than locals so that
            // OnFormDataUpdateAfter can reuse the same object once the update is saved.
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptTeam) as ITeam;
            (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (System.Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}",
                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, exc.Message);
            }
        }

        [LogException(InternalCategory = LogCategory.DebuggerStepInto, LogWarning = eBalProxy.IsEnabled)]
        [LogThread(InternalCategory = LogCategory.DebuggerStepInto, LogCallDuration = eBalProxy.IsEnabled)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The "Load" source is added with a size of 1. Any failure of the add is ignored,
                // and the code then relies on "Load" being present when it sets the value below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            { }
            (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
            // Setting "Load" to "1" happens after LoadToForm, so the flag is written only once the
            // form has been refilled.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        [LogException(InternalCategory = LogCategory.DebuggerStepInto, LogWarning = eBalProxy.IsEnabled)]
        [LogThread(InternalCategory = LogCategory.DebuggerStepInto, LogCallDuration = eBalProxy.IsEnabled)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var TeamUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptTeam) as ITeam;
            (TeamUDO as UIUDOBean).LoadFromForm(form);
            (TeamUDO as UIUDOBean).LoadToForm(form);
            // A round trip from form to object and back refreshes the form. Any mode other than
            // view is then forced to OK mode, so the refresh itself does not leave the form marked
            // as changed.
            if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
        }

        [LogException(InternalCategory = LogCategory.DebuggerStepInto, LogWarning = eBalProxy.IsEnabled)]
        [LogThread(InternalCategory = LogCategory.DebuggerStepInto, LogCallDuration = eBalProxy.IsEnabled)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type string equals "DORBEFEN_Team" exactly are handled, and
            // the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
