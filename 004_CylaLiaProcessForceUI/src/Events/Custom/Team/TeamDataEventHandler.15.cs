/*
 * Handles data events for the team form by rebuilding a team object from the form, using it to
 * check or refresh the form, and cancelling a failed add or update. Before add or update, a fresh
 * object is filled from the form, and its result decides whether the operation goes ahead. Any
 * error it throws cancels the operation and shows a translated status bar message. The update
 * handlers share state through the tempForm and tempTeamUdo fields: update-before must run first
 * so that update-after has a form and object to write back.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Team;
    using PostSharp.Patterns.Diagnostics;
    using System;

    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form infoForm;
            ITeam teamUdo;
            try
            {
                infoForm = businessObjectInfo.CurrentForm;
                // A new team object is built for each add rather than reused, so no values remain
                // from a previous record.
                teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQHD_Team) as ITeam;
                (teamUdo as UIUDOBean).LoadFromForm(infoForm);
                try
                {
                    // The boolean returned by the before-add step is passed on as the bubble flag,
                    // so a false result stops the add.
                    SetBubbleEvent((teamUdo as UIUDOBean).LoadToFormBeforeAdd(infoForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    // Cancels the add and passes the exception text along with the flag.
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form infoForm;
            try
            {
                infoForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Clears these three user data sources once a record is added, so the next
                    // entry does not start with the previous values. Any failure here is ignored
                    // and does not affect the completed add.
                    infoForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    infoForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    infoForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields instead of locals because OnFormDataUpdateAfter reuses this
                // same form and object.
                tempForm = businessObjectInfo.CurrentForm;
                tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQHD_Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    // As with add, a false result stops the update.
                    SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
            }
            catch (Exception)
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
                    // If a data source named Load already exists from an earlier update, the error
                    // from Add is ignored, and the Item call below reuses the existing one.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // Set only after LoadToForm has written the stored object back into the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form infoForm;
            try
            {
                infoForm = businessObjectInfo.CurrentForm;
                // Fills the object from the loaded form and writes it straight back, so the form
                // shows what the object produces from that data.
                var teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQHD_Team) as ITeam;
                (teamUdo as UIUDOBean).LoadFromForm(infoForm);
                (teamUdo as UIUDOBean).LoadToForm(infoForm);
                // Returns the form to OK mode after the values have been written back, but leaves
                // a view-mode form as it is.
                if (infoForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    infoForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx is exactly this string, compared case-sensitively,
                // are handled by the methods above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
