/*
 * Handles SAP Business One data events for forms whose type is DORBEFEN_Team. Before an add or
 * update, it builds a Team document from the form and runs its pre-add or pre-update step,
 * cancelling the event with a translated status-bar error if that step throws. The update-before
 * handler stores the form and document in the shared fields tempForm and tempTeamUdo. The
 * update-after handler reuses those fields, so it depends on the update-before handler having run
 * first. After a load, the document is written back to the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    [Log]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is filled from the form's current contents before the pre-add step runs
            // on it.
            var Udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
            (Udo as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so a false result
                // stops the add.
                this.SetBubbleEvent((Udo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The status bar shows the translated DORBEFEN_AddError text, a colon and the
                // exception message; the add is then cancelled with the same message.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // If any of these sources is missing, the catch skips the clears that follow it.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception)
            {
                //form does not contain these elements
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // Kept in shared fields so OnFormDataUpdateAfter can write this same document back to
            // the same form.
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
            (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                this.SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure here is ignored, for example when Load already exists from an
                // earlier update, so the Item call below can find it either way.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            ITeam UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
            (UDO as UIUDOBean).LoadFromForm(form);
            (UDO as UIUDOBean).LoadToForm(form);
            // View mode is kept; any other mode becomes OK mode after the reload.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly DORBEFEN_Team are handled, which matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
