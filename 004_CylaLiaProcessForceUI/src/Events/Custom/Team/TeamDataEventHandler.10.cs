/*
 * Handles SAP Business One data events for the "DORBEFEN_Team" form by passing form contents
 * through a Team document object. Before an add or update, a new Team object is created and filled
 * from the form. Its before-add or before-update check then decides whether the event goes on, and
 * exceptions are shown in the status bar and cancel it. The before-update handler stores the
 * object and form in fields that the after-update handler reuses, so the two must run in that
 * order. After a load, the form is refilled through a Team object and its mode reset.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]
    class TeamDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.Team.ITeam udo
                = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;

            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd decides whether the add proceeds.
                SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Cancels the add and passes the exception message along with the cancellation.
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Clears three user data sources once the record is added; any failure here is
                // swallowed, so a missing source does not raise an error.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter; both stay null until a
        /// before-update event has run.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.Team.ITeam tempTeamUdo;
        Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            tempForm = form;
            CylaLia.ProcessForce.API.Documents.Team.ITeam udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                    API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
            tempTeamUdo = udo;

            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }
        }


        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" throws once it already exists on the form, and the empty catch
                // lets later updates reuse the existing source.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempTeamUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            // Set to "1" only after the stored Team object has been written back to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            API.Documents.Team.ITeam udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                    API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            (udo as API.Core.UIUDOBean).LoadToForm(form);
            // View mode is left as it is, and any other mode becomes OK mode after the reload.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts these handlers to events whose form type is "DORBEFEN_Team".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
