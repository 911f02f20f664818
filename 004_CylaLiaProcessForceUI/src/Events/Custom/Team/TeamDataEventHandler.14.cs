/*
 * Validates and reloads documents behind the DORBEFEN_Team form. Before an add or update, it
 * builds an ITeam document through UdoFactoryClass, fills it from the form, and lets the
 * document's result decide whether the event goes on. Any exception is shown on the status bar and
 * cancels the event. After a load, the same round trip writes the document back to the form. The
 * update pair shares state: OnFormDataUpdateBefore stores the form and document in tempForm and
 * tempTeamUdo, and OnFormDataUpdateAfter reads them, so the before event must run first.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Team;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler() { }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            // Each event gets a fresh document, and LoadFromForm copies the current form values
            // into it before the check runs.
            ITeam Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttTeam) as ITeam;
            (Udo as UIUDOBean).LoadFromForm(oForm);
            try
            {
                // The bool from LoadToFormBeforeAdd goes to SetBubbleEvent, so false stops the
                // add.
                SetBubbleEvent((Udo as UIUDOBean).LoadToFormBeforeAdd(oForm));
            }
            catch (Exception ex)
            {
                // The error line is the translated DORBEFEN_AddError text, a colon, then the
                // exception message.
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                       BoMessageTime.bmt_Short,
                       BoStatusBarMessageType.smt_Error);
                // The add is also cancelled on an exception, with the message passed along.
                SetBubbleEvent(false, ex.Message);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Three user data sources are emptied once the add has finished; any exception
                // while clearing is swallowed.
                oForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                oForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                oForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;
            }
            catch (Exception) { }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are fields, not locals, because OnFormDataUpdateAfter reuses this form and
            // this document.
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ttTeam) as ITeam;

            (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // A false result from LoadToFormBeforeUpdate stops the update.
                SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));

            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets this step pass when the Load data source cannot be added,
                // for example on a later update of the same form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
            // The flag is set only after the stored document has been written back to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;

            // The form is read into a new document and then written back from it.
            var Udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ttTeam) as ITeam;
            (Udo as UIUDOBean).LoadFromForm(oForm);
            (Udo as UIUDOBean).LoadToForm(oForm);
            // A form in view mode stays in view mode; any other mode is set to OK mode after the
            // load.
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                oForm.Mode = BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Team form type are handled.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Team");
        }
    }
}
