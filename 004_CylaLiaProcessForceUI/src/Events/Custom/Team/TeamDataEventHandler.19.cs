/*
 * Handles SAP Business One data events for forms whose type is "DORBEFEN_Team". Before an add or
 * update, a Team UDO is created, filled from the form, and asked to check and write back to the
 * form. Its boolean result decides whether the event goes ahead. On an exception, a translated
 * error is shown on the status bar and the event is cancelled. OnFormDataUpdateBefore saves the
 * form and UDO in fields that OnFormDataUpdateAfter reads, so the after-handler depends on the
 * before-handler having run first.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using BoDataType = SAPbouiCOM.BoDataType;
using BoFormMode = SAPbouiCOM.BoFormMode;


namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent checks for.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamDataEventHandler : ApplicationDataEvent
    {
        public TeamDataEventHandler()
        {
        }
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form Form = businessObjectInfo.CurrentForm;
                // Builds a new Team document through the factory and fills it from the form's
                // current values before the pre-add write-back.
                ITeam udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                (udo as UIUDOBean).LoadFromForm(Form);

                try
                {
                    // The bool returned by LoadToFormBeforeAdd goes to SetBubbleEvent, so a false
                    // result stops the add.
                    SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(Form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // Cancels the add and passes the exception message along, after the status bar
                    // shows it with a translated prefix.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form Form = businessObjectInfo.CurrentForm;

                try
                {
                    // Clears three user data sources after a successful add. A failure here is
                    // swallowed, so it cannot affect the completed add.
                    Form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    Form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    Form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter. They hold the form and
        /// UDO from the most recent pre-update call.
        /// </summary>
        Form tempForm;
        ITeam tempTeamUdo;
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                
                tempTeamUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                (tempTeamUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    // As with add, a false result from LoadToFormBeforeUpdate cancels the update.
                    SetBubbleEvent((tempTeamUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false, ex.Message);
                }

            }
            catch (Exception ex)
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
                    // If this add throws, for example because an earlier update already created
                    // "Load", the error is swallowed. The lookup below then uses the existing
                    // source.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {
                }
                (tempTeamUdo as UIUDOBean).LoadToForm(tempForm);
                // Set only after LoadToForm returns, so "1" means the UDO from the pre-update step
                // has been written back to the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form Form = businessObjectInfo.CurrentForm;
                ITeam udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                (udo as UIUDOBean).LoadFromForm(Form);
                (udo as UIUDOBean).LoadToForm(Form);

                // The UDO is read from the form and written back to it. After that, view mode is
                // kept, and any other mode becomes OK mode.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only an exact, case-sensitive match on the form type is handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
