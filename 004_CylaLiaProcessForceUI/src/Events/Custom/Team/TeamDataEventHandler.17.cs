/*
 * Handles data events of the Team form: before an add or update, the form's values are read into a
 * new Team document from the factory, and that document's result decides whether the action goes
 * ahead. Any exception there shows a translated error in the status bar and cancels the action.
 * OnFormDataUpdateBefore keeps the form and document in fields that OnFormDataUpdateAfter reads
 * afterwards, so the two must run in that order. After a load, the document is read from the form
 * and written back to it. HandleEvent limits all of this to the DORBEFEN_Team form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TeamDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            // Each call builds its own document with an empty first argument, so nothing carries
            // over from an earlier add.
            ITeam teamUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam);
            (teamUdo as UIUDOBean).LoadFromForm(currentForm);

            try
            {
                // The boolean from LoadToFormBeforeAdd is passed straight to SetBubbleEvent, so a
                // false result stops the add.
                SetBubbleEvent((teamUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), global::SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // The exception message is shown in the status bar and is also passed along with
                // the cancel.
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                // After an add succeeds, the three user data sources are cleared. An error here is
                // swallowed, so the completed add is not affected.
                currentForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                currentForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                currentForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These fields outlive this call because OnFormDataUpdateAfter uses this same form and
            // document.
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam);
            (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), global::SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, (e.Message));
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A failed Add is ignored. The Item("Load") lookup below then needs the source to
                // already exist on the form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
            // The "Load" value is set to "1" only after LoadToForm has written the document back
            // to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            var udoDoc = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oTeam) as ITeam;
            (udoDoc as UIUDOBean).LoadFromForm(currentForm);
            (udoDoc as UIUDOBean).LoadToForm(currentForm);
            // Once the round trip is done, any mode other than view mode becomes OK mode.
            if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                currentForm.Mode = BoFormMode.fm_OK_MODE;
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so only this form type reaches the
            // handlers above.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Team");
        }
    }
}
