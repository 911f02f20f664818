/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_Team" by moving values between
 * the form and a Team document made by UdoFactoryClass. Before an add or update, the form is read
 * into a fresh document, and that document's boolean result, passed to SetBubbleEvent, decides
 * whether the operation goes on. Errors are shown on the status bar and cancel the operation. The
 * update handlers share state: the before step stores the form and document in tempForm and
 * tempTeamUdo, and the after step uses them, so it depends on the before step having run. After a
 * load, the form is refreshed from the document and switched to OK mode unless it is in view mode.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public TeamDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            ITeam teamUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as ITeam;
            ((UIUDOBean)teamUdo).LoadFromForm(currentForm);
            try
            {
                // The flag returned by LoadToFormBeforeAdd becomes the bubble result, so false
                // stops the add.
                this.SetBubbleEvent(((UIUDOBean)teamUdo).LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)Translation.GetTranslatedMessage("DORBEFEN_AddError"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Cancels the add and passes the exception message on, after the status bar has
                // shown it with a translated prefix.
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Clears these three user data sources after the add. Any error here, such as a
                // data source the form lacks, is ignored.
                currentForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                currentForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                currentForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception)
            {
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are kept in fields because OnFormDataUpdateAfter works on this form and
            // document instead of its own argument.
            this.tempForm = businessObjectInfo.CurrentForm;
            this.tempTeamUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as ITeam;
            ((UIUDOBean)this.tempTeamUdo).LoadFromForm(this.tempForm);
            try
            {
                this.SetBubbleEvent(((UIUDOBean)this.tempTeamUdo).LoadToFormBeforeUpdate(this.tempForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", (object)Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), (object)ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any error from adding "Load" is ignored, so the Item lookup below relies on the
                // data source existing either way.
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            ((UIUDOBean)this.tempTeamUdo).LoadToForm(this.tempForm);
            // Set only after the stored document has been written back into the form.
            this.tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            ITeam teamUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as ITeam;
            ((UIUDOBean)teamUdo).LoadFromForm(currentForm);
            ((UIUDOBean)teamUdo).LoadToForm(currentForm);
            // View mode is left alone. Any other mode becomes OK mode after the reload.
            if (currentForm.Mode == BoFormMode.fm_VIEW_MODE)
                return;
            currentForm.Mode = BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose type is "DORBEFEN_Team".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }
    }
}
