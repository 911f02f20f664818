/*
 * Handles data events for the form type "DORBEFEN_Team" by building a team document from the
 * form's current values and passing it back to the form. Before an add or update, the document's
 * LoadToFormBeforeAdd or LoadToFormBeforeUpdate result is passed to SetBubbleEvent; any exception
 * shows a translated status-bar error and passes false with the message. OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempTeamUdo, and OnFormDataUpdateAfter reuses them,
 * so it depends on the before-update event having run first. After an add, three name data sources
 * are blanked; after a load, the document is reloaded into the form and the mode is reset.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A fresh document is created for each add and filled from the form, so it carries
                // only what the user entered.
                ITeam udo=
                    UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.BoDORBEFENTeam) as ITeam;

                (udo as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean from LoadToFormBeforeAdd decides whether the add continues.
                    SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short,
                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    // Passing false with the exception text stops the add after the user has seen
                    // the status-bar message.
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
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Clearing these three data sources leaves the name fields empty for the next
                    // entry; errors here are ignored, so a missing source never fails the event.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields are kept for OnFormDataUpdateAfter, which has no document of its
                // own.
                tempForm = businessObjectInfo.CurrentForm;
                tempTeamUdo =
                    UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.BoDORBEFENTeam) as ITeam;

                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short,
                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                    // Adding a data source that already exists on the form throws, and that error
                    // is ignored so every update after the first reuses it.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // The "Load" source is set to "1" only after LoadToForm has returned without an
                // exception.
                tempForm.DataSources.UserDataSources.Item("Load").Value="1";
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
                var form = businessObjectInfo.CurrentForm;

                // The document is filled from the form and then written back to it, so values the
                // document derives are shown right after loading.
                var udo =
                    UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.BoDORBEFENTeam) as ITeam;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // View mode is kept, and any other mode becomes OK mode, so a freshly loaded
                // record does not count as changed.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
             
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {            
            // Only the "DORBEFEN_Team" form type is handled here.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            return result;
        }
    }


}
