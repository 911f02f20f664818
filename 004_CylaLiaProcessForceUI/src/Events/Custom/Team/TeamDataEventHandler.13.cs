/*
 * Handles data events for the team form. Before an add or update, it builds a team document from
 * the form and lets that document's result decide whether the event continues. Before an update,
 * the form and document are kept in the fields tempForm and tempTeamUdo, so OnFormDataUpdateAfter
 * only works after OnFormDataUpdateBefore has run for the same update. After an add, three user
 * data sources are cleared. After a load, the document is read from and written back to the form.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Team;

    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Each event handler creates a new team document and fills it from the form. No
            // document is reused between add and load.
            var teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTEAM) as ITeam;

            (teamUdo as UIUDOBean).LoadFromForm(form);

            try
            {
                // The bool from LoadToFormBeforeAdd is passed to SetBubbleEvent, so that result
                // decides whether the add goes ahead.
                SetBubbleEvent((teamUdo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception exception)
            {
                // If an exception occurs, a translated add-error prefix and the exception message
                // are shown in the status bar. The bubble is then set to false with the same
                // message.
                ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"),
                        exception.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, exception.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Any exception here is swallowed, so a missing data source does not break the
                // completed add.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are saved in fields so the after-update handler can reuse the same form and
            // document.
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTEAM) as ITeam;

            (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);


            try
            {
                SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception exception)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),
                        exception.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, exception.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" a second time would throw. The exception is swallowed so that
                // later updates still reach the lines below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
                // ignored
            }

            (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
            // "Load" is set to "1" only after LoadToForm has written the document back to the
            // form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTEAM) as ITeam;
            (team as UIUDOBean).LoadFromForm(form);
            (team as UIUDOBean).LoadToForm(form);
            // After a load, the form is set to OK mode unless it is in view mode, which is left
            // unchanged.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the "DORBEFEN_Team" form type is handled; other forms sharing these events are
            // skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
