/*
 * Validates and synchronises a team form with its business object around data events for forms of
 * type "DORBEFEN_Team". Before an add or update, a team object built by UdoFactoryClass reads the
 * form, and its result decides whether the event goes on. After add, three user data sources are
 * cleared. After update and after load, the object writes its data back to the form. The update
 * pair shares the tempForm and tempTeamUdo fields, so the before-update handler must run before
 * the after-update handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [ExtreemeLog]
    [EnableEvent("DORBEFEN_Team")]
    partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler()
        {
        }

        /// <summary>
        /// The team object is built fresh and filled from the form on every add, so nothing is kept
        /// from earlier events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                var tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    // The bool returned by LoadToFormBeforeAdd becomes the bubble flag, so a false
                    // result stops the add.
                    SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm));
                }
                catch (Exception ex)
                {
                    // A failure while preparing the add is shown to the user as a short error in
                    // the status bar, and the add is then cancelled with the same message.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // These three user data sources are reset once the add has succeeded; any
                    // error while clearing them is ignored.
                    tempForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    tempForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    tempForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;

                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add handler, this assigns fields rather than locals, so
                // OnFormDataUpdateAfter can reuse this form and team object.
                tempForm = businessObjectInfo.CurrentForm;
                tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    // As with add, the returned bool decides whether the update goes on; an
                    // exception cancels it with a status bar error.
                    SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, ex.Message);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses tempForm and tempTeamUdo as set by OnFormDataUpdateBefore, and has no form or
        /// object of its own.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is ignored, so the Item lookup below works whether
                    // the source is created here or already exists.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {
                }
                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // The "Load" source is set to "1" only after LoadToForm has written the object's
                // data back to the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                var tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // View mode is left as it is; any other mode is reset to OK mode after the reload.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx is exactly "DORBEFEN_Team" are handled by this
                // class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
