/*
 * Handles SAP Business One data events for the DORBEFEN_Team form by copying form values into a
 * new team object from UdoFactoryClass and handing control back to that object. Before add and
 * before update, the object's result decides whether the event continues; an exception shows a
 * translated error on the status bar and stops the event. Update spans two events: the before
 * handler stores the form and object in fields, and the after handler reuses them, so it needs a
 * preceding before call. After add, three name data sources are cleared; after load, the form is
 * refilled from the object.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form dataForm = businessObjectInfo.CurrentForm;
            API.Documents.Team.ITeam teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;
            ((object)teamUdo as UIUDOBean).LoadFromForm(dataForm);
            try
            {
                // The bool from LoadToFormBeforeAdd goes to SetBubbleEvent, so false from the
                // object stops the add without an error message.
                SetBubbleEvent(((object)teamUdo as UIUDOBean).LoadToFormBeforeAdd(dataForm));
            }
            catch (Exception ex)
            {
                // The status bar shows the translated add-error text, a colon and the exception
                // message, and the same message goes to SetBubbleEvent with false to stop the add.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                            string.Format("{0}: {1}"
                                                    , CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                                                        BoMessageTime.bmt_Short,
                                                        BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form dataForm = businessObjectInfo.CurrentForm;
            try
            {
                // The empty catch means a missing data source throws and skips the clearing of any
                // that follow it.
                dataForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                dataForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                dataForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }


        /// <summary>
        /// These fields are set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter; every
        /// before call overwrites them.
        /// </summary>
        internal API.Documents.Team.ITeam tempTeamUdo;
        internal Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;
            ((object)tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // Same rule as the add path: the object's bool decides whether the update goes on.
                SetBubbleEvent(((object)tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                            string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                                                        BoMessageTime.bmt_Short,
                                                        BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws once "Load" exists on the form, so the empty catch lets later updates
                // reuse the existing source.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { };
            ((object)tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
            // Set only after LoadToForm has refilled the form from the stored object.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form smForm = businessObjectInfo.CurrentForm;
            // The loaded values are read into a fresh object and written straight back, so
            // anything LoadToForm fills from them is refreshed.
            API.Documents.Team.ITeam teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;

            ((object)teamUdo as UIUDOBean).LoadFromForm(smForm);
            ((object)teamUdo as UIUDOBean).LoadToForm(smForm);
            // View mode is kept; any other mode becomes OK mode after the refill.
            if (smForm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                smForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Team are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
