/*
 * Handles business-object data events for forms of type "DORBEFEN_Team" by moving values between
 * the form and a team document that the factory creates. Before an add or an update, the document
 * is filled from the form, and its check result decides whether the event goes ahead. If the check
 * throws, the error goes to the status bar and the event is cancelled. After an add, three user
 * data sources are cleared; after an update or a load, the document writes back into the form.
 * Update-before stores the form and document in shared fields that update-after reuses, so
 * update-after relies on update-before having run first.
 */
using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler() : base()
        { }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Each add gets a new document filled only from the current form's values, so
                // nothing carries over from earlier events.
                var Team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (Team as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bool from LoadToFormBeforeAdd is passed on as the bubble flag, so false
                    // stops the add.
                    SetBubbleEvent((Team as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // Shows the translated prefix, then the exception text, as a short error, and
                    // then cancels the add with the same message.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Blanks the three user data sources after the add; the empty catch ignores
                    // any failure, such as a source that is not on the form.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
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
        
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataUpdateAfter reads this form and document from
                // here; each update-before overwrites them.
                tempForm = businessObjectInfo.CurrentForm;
                tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding fails once "Load" already exists from an earlier update, and the
                    // empty catch ignores that, so the source is created only once per form.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // Set only after LoadToForm has written the document back, marking that the reload
                // took place.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var Team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (Team as UIUDOBean).LoadFromForm(form);
                (Team as UIUDOBean).LoadToForm(form);
                // View mode is left as it is; any other mode is set to OK mode after the document
                // has written its values into the form.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_Team" are handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
