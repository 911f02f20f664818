/*
 * Handles SAP Business One data events on team forms by moving values between the form and a team
 * document object from UdoFactoryClass. Before add and update, the object is filled from the form,
 * and its pre-save result is passed to SetBubbleEvent. On an exception, an error shows in the
 * status bar and false goes to SetBubbleEvent. The update-after handler reuses the form and object
 * that the update-before handler stored in tempForm and tempTeamUdo, so those two must run in that
 * order.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    using System;

    using CylaLia.Core;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Team;

    using SAPbouiCOM;

    [ExtreemeWeaver.Diagnostics(Customization.CustomProfilingNamespace)]
    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var teamUdo = (UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_Team)) as ITeam;

            (teamUdo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The value returned by LoadToFormBeforeAdd becomes the bubble value, so a false
                // result is passed on just as the catch branch does.
                SetBubbleEvent((teamUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Clears these three user data sources once the add finishes; any failure, such as
                // a missing source, is ignored.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception)
            { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stored in fields rather than locals because OnFormDataUpdateAfter reads them later.
            tempForm = businessObjectInfo.CurrentForm;

            tempTeamUdo = (UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_Team)) as ITeam;
            (tempTeamUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempTeamUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets the code continue when Add fails, for example when "Load"
                // already exists from an earlier update.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }

            (tempTeamUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            // Set only after LoadToForm, which depends on the Add above having succeeded or the
            // source already existing.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var Team = (UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_Team)) as ITeam;
            (Team as API.Core.UIUDOBean).LoadFromForm(form);
            (Team as API.Core.UIUDOBean).LoadToForm(form);

            // A form in view mode stays in view mode; any other mode becomes OK mode after the
            // reload.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Team" are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
