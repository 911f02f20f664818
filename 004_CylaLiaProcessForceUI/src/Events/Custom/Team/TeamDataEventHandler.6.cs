/*
 * Handles data events for forms of type "DORBEFEN_Team", passing form data through a team document
 * created by the UDO factory. Before add and before update, the document is filled from the form,
 * and its validation result decides whether the event continues. After an update it writes the
 * document back into the form and sets a "Load" flag. After a load it refreshes the form from the
 * document. The update pair shares state: OnFormDataUpdateAfter uses the form and document that
 * OnFormDataUpdateBefore stored in fields, so it must run after that method.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Get;
using CylaLia.Core.Help.Wrappers;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.API.Documents.Team;
using SAPbobsCOM;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler()
        {
        }
        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ITeam document = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.oProductionEmployeeGroup) as ITeam);
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // Errors are shown on the status bar under a translated prefix, and the add is
                // cancelled with the exception message.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Clears three user data sources once the add is done; any exception from the lookup or
        /// assignment is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;
            }
            catch(Exception) { }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields so that OnFormDataUpdateAfter can reuse this form and document.
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.oProductionEmployeeGroup) as ITeam);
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
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" source is ignored, so the write-back and
                // the flag below still run.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ITeam document = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.oProductionEmployeeGroup) as ITeam);
            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);
            // A form in view mode keeps that mode; any other mode becomes OK mode after the
            // reload.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_Team" are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
