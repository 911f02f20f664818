/*
 * Handles data events for forms of type "DORBEFEN_Team" by moving form data through a team object
 * created by the factory. Before an add or update, the object's pre-add or pre-update result
 * decides whether the event goes ahead, and any exception shows a translated error on the status
 * bar and cancels the event. After an add, three user data sources are cleared. After an update,
 * the object and form saved in the before-update step are reloaded and a "Load" user data source
 * is set. OnFormDataUpdateBefore must run before OnFormDataUpdateAfter, because the after step
 * reads the fields that the before step fills.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        #region Public Methods

        public TeamDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = businessObjectInfo.CurrentForm;

                // Each add builds a new team object from the current form contents, so nothing is
                // kept between adds.
                var teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                (teamUdo as UIUDOBean).LoadFromForm(f);

                try
                {
                    // The boolean returned by LoadToFormBeforeAdd becomes the bubble flag, so
                    // false stops the add.
                    SetBubbleEvent((teamUdo as UIUDOBean).LoadToFormBeforeAdd(f));
                }
                catch (Exception e)
                {
                    ConnectionHolder
                    .Application
                        .StatusBar
                            .SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    // An exception also cancels the add and passes its message along with the
                    // status-bar text.
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = businessObjectInfo.CurrentForm;
                try
                {
                    // Any failure while clearing these three sources is swallowed, so an add that
                    // already succeeded is not reported as failed.
                    f.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    f.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    f.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception) { }
            }
            catch (Exception)
            { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields so that OnFormDataUpdateAfter reloads this same form and object
                // instead of building new ones.
                this.tempForm = businessObjectInfo.CurrentForm;

                this.tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                (this.tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    // As in the add path, a false result from LoadToFormBeforeUpdate cancels the
                    // update.
                    SetBubbleEvent((this.tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception e)
                {
                    ConnectionHolder
                    .Application
                        .StatusBar
                            .SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message),
                                        BoMessageTime.bmt_Short,
                                        BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, e.Message);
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
                    // Adding the source throws if it already exists, for example on a second
                    // update of the same form, so the error is ignored and the existing source is
                    // used.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }

                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // Set only after LoadToForm returns; if the reload throws, the exception is
                // rethrown and this value stays unchanged.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = businessObjectInfo.CurrentForm;

                // A new object is filled from the loaded form and written straight back to it.
                var teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                (teamUdo as UIUDOBean).LoadFromForm(f);
                (teamUdo as UIUDOBean).LoadToForm(f);

                // The form is put in OK mode after the reload unless it is in view mode, which is
                // left as it is.
                if (f.Mode != BoFormMode.fm_VIEW_MODE)
                    f.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are not handled here.
            var res = businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            return res;
        }

        #endregion Public Methods
    }
}
