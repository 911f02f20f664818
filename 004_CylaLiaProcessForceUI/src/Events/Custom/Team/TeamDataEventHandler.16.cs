/*
 * Handles SAP Business One data events for the team form. Before an add or update, it builds a
 * team document from the form and lets that document decide whether the event goes ahead. After an
 * update or a load, it writes the document's data back into the form. Update-before saves the form
 * and the document in the shared fields tempForm and tempTeamUdo, and update-after reads them, so
 * update-after relies on update-before having already run for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A fresh team document is created for each add event and filled from the form's
                // current values before it is checked.
                var chUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessForce_Team) as API.Documents.Team.ITeam;
                (chUDO as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The document's result becomes the bubble flag, so a false return cancels the
                    // add.
                    bool loadToForm = (chUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form);
                    SetBubbleEvent(loadToForm);
                }
                catch (System.Exception e)
                {
                    // Only failures inside the check reach this handler: it shows a translated
                    // error on the status bar and cancels the add with the exception message.
                    // Errors while creating or filling the document go to the outer catch and are
                    // rethrown unchanged.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (System.Exception)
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
                    // Clears three user data sources after a successful add; any exception, such
                    // as from a missing data source, is ignored.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (System.Exception)
                {

                }

                
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so OnFormDataUpdateAfter works on the same
                // form and document that were checked here.
                tempForm = businessObjectInfo.CurrentForm;
                tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessForce_Team) as API.Documents.Team.ITeam;
                (tempTeamUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    bool loadToForm = (tempTeamUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                    SetBubbleEvent(loadToForm);
                }
                catch (System.Exception e)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (System.Exception)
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
                    // Any exception from adding, such as one from a source already added by an
                    // earlier update, is swallowed so that the value can still be set below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {}
                (tempTeamUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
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
                var chUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessForce_Team) as API.Documents.Team.ITeam;
                (chUDO as API.Core.UIUDOBean).LoadFromForm(form);
                (chUDO as API.Core.UIUDOBean).LoadToForm(form);
                // After a load the form is put into OK mode, except that view mode is left as it
                // is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose type exactly equals "DORBEFEN_Team" (case-sensitive) are
                // handled; every other form returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
