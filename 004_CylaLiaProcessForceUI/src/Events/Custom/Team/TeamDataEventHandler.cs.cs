/*
 * Validates and refreshes "DORBEFEN_Team" forms around SAP Business One add, update and load data
 * events. Each before-event creates a Team document from the factory, fills it from the form, and
 * passes the result of its before-add or before-update step to SetBubbleEvent, so a false result
 * or a caught exception cancels the action. The update handlers share state:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempTeamUdo, and
 * OnFormDataUpdateAfter reuses them, so it depends on the before-event having run first. After an
 * add, three user data sources are cleared; after a load, the document is written back and the
 * form mode reset.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.Core.Translations;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

using ITeam = CylaLia.ProcessForce.API.Documents.Team.ITeam;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A new document is created for each add, so nothing from it outlives this call.
                var tempTeamUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                   
                        // The bool from LoadToFormBeforeAdd decides whether the add goes ahead;
                        // the document is filled from the form first so this step sees the current
                        // entries.
                        SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                 
                  
                }
                catch (Exception ex)
                {
                    // An exception from the check becomes a translated status bar error and
                    // cancels the add with its message, instead of propagating.
                    ConnectionHolder.Application.StatusBar.SetText(
                string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                BoMessageTime.bmt_Short,
                BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception e)
            {
                // Errors from the factory or LoadFromForm are not caught by the inner block and
                // are rethrown unchanged.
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
                    // Clears the three name data sources after a completed add; any error here is
                    // swallowed so it cannot fail the add.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch(Exception e)
                {

                }
        }
            catch (Exception e)
            {
                throw;
            }
        }


            public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add path, the form and document go into fields so
                // OnFormDataUpdateAfter can write this same document back.
                tempForm = businessObjectInfo.CurrentForm;
                tempTeamUdo =
                     Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    
                        SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                  
                   
                }
                catch (Exception ex)
                {
                    // Same handling as on add, using the update error message.
                    ConnectionHolder.Application.StatusBar.SetText(
                string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                BoMessageTime.bmt_Short,
                BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Ensures a "Load" user data source exists; any error from Add is ignored, so the
                // Item lookup below relies on the source being present.
                try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch (Exception) { }
                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // Set only after the document has been written back to the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var tempTeamUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(form);
                (tempTeamUdo as UIUDOBean).LoadToForm(form);
                // After writing the document back, a form in any mode other than view is reset to
                // OK mode; view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the "DORBEFEN_Team" form type reach the handlers above; this
                // matches the type in EnableEvent.
                var isMatch = businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
              
                return isMatch;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
