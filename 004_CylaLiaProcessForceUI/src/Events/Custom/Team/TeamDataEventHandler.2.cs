/*
 * Handles SAP Business One form data events for "DORBEFEN_Team" forms by copying form contents
 * into a Team user-defined object before add, update and load. Before an add or update, a fresh
 * object is filled from the form, and its before-add or before-update routine decides whether the
 * event goes on. A failure there shows a translated status-bar error and cancels the event. The
 * update-before and update-after handlers share the object and form fields, so the after handler
 * depends on the before handler having run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler() : base()
        {
        }

        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // Each add builds its own Team object, so no values from an earlier add carry over
                // into this one.
                var tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAMS_UDO_OBJECT_CODE) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(form);

                try
                {
                    // The boolean from LoadToFormBeforeAdd becomes the bubble-event result, so
                    // false stops the add.
                    SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                    // Cancels the add and passes the exception text along, after the status bar
                    // has shown it.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so errors from creating or filling the object reach the
                // caller without a status-bar message.
                throw;
            }
        }

        [Log()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Clears three user data sources after a successful add. Any failure here is
                    // swallowed, so the completed add is not affected.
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

        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, so the before handler
        /// must run first.
        /// </summary>
        private ITeam tempTeamUdo;
        private Form tempForm;

        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAMS_UDO_OBJECT_CODE) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    this.SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure when adding "Load", such as the source already existing, is
                    // ignored, and the existing source is used below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                { }

                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // Sets "Load" to "1" only after the object's values have been written back to the
                // form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                var tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAMS_UDO_OBJECT_CODE) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(form);
                (tempTeamUdo as UIUDOBean).LoadToForm(form);

                // A loaded form switches to OK mode, but view mode is kept so that a read-only
                // form does not become editable.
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

        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events whose form type exactly equals "DORBEFEN_Team" are handled, and the
                // comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
