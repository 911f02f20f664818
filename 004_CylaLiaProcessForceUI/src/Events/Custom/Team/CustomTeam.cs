/*
 * Three handlers serve the DORBEFEN_Team form. The right-click handler prepares FormDataDuplicator
 * and, over the member matrix, the matrix context menu. The menu handler uses those to copy the
 * team with a changed code on "teamCopyMn", or to add and delete matrix rows. The data handler
 * sends add, update and load through an ITeam UDO that moves data between the form and the object.
 * The update pair shares the form and UDO through static fields, so the after-update step relies
 * on the before-update step having run.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // For these two menu IDs, the three name user data sources are emptied before the menu
            // action runs.
            if (menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "teamCopyMn")
            {
                // The form data is duplicated first, so the UDO loaded next reads the copied
                // values whose code is then changed.
                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
                ITeam teamUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                teamUdo.LoadFromForm(menuEvent.CurrentForm);
                // A code of up to 19 characters gets "_" appended; a longer code has its last
                // character replaced by "_". So "TEAM01" becomes "TEAM01_", and a 20-character
                // code keeps its length with "_" at the end.
                if (teamUdo.U_TeamCode.Length <= 19)
                    teamUdo.U_TeamCode = string.Format("{0}{1}", teamUdo.U_TeamCode, "_");
                else
                    teamUdo.U_TeamCode = string.Format("{0}{1}", teamUdo.U_TeamCode.Substring(0, teamUdo.U_TeamCode.Length - 1), "_");

                teamUdo.LoadToForm(menuEvent.CurrentForm);
            }
            // Handle the Matrix Events
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }

    [EnableEvent("DORBEFEN_Team")]
    class TeamContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Team")
            {
                SAPbouiCOM.Form BubbleForm = eventInfo.CurrentForm;
                // The duplicator is set up on every right-click, so the copy menu can act on it;
                // OnRightClickAfter disposes it again.
                FormDataDuplicator.Initialize(BubbleForm);
                if (eventInfo.ItemUID == "teamMemMtx")
                {
                    // The matrix collection is initialized once, on the first right-click over the
                    // member matrix.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    // Menu "1280" is passed to InitializeContextMenu, which receives it as the
                    // menu into which the matrix entries go.
                    MenuItem customMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(BubbleForm.TypeEx, eventInfo, ref customMenu);
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Team")
            {
                SAPbouiCOM.Form BubbleForm = eventInfo.CurrentForm;
                FormDataDuplicator.Dispose(formTypeEx);
            }
        }
    }

    [EnableEvent("DORBEFEN_Team")]
    class TeamDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Whether the add goes ahead depends on the result of LoadToFormBeforeAdd. If it throws, a
        /// translated error is shown in the status bar and the add is cancelled with the exception
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form BubbleForm = businessObjectInfo.CurrentForm;
            ITeam teamUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
            teamUdo.LoadFromForm(BubbleForm);
            try
            {
                SetBubbleEvent(teamUdo.LoadToFormBeforeAdd(BubbleForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// The three name fields are cleared after a successful add; any failure here, such as a
        /// missing data source, is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form BubbleForm = businessObjectInfo.CurrentForm;
            try
            {
                BubbleForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                BubbleForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                BubbleForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// These static fields are shared by every instance and carry the form and UDO from the
        /// before-update step to the after-update step.
        /// </summary>
        static SAPbouiCOM.Form tempForm;
        static ITeam tempTeamUdo;
        /// <summary>
        /// Works like the add check, but uses LoadToFormBeforeUpdate and the update error message,
        /// and keeps the form and UDO for after the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            tempTeamUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
            tempTeamUdo.LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent(tempTeamUdo.LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);

            }
            catch (Exception)
            {
                //if the user data source already exists it should be ignored
            };
            // The UDO captured before the update is written back to the form, and only then is
            // "Load" set to "1".
            tempTeamUdo.LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a load, the form data makes a round trip through the UDO.
            SAPbouiCOM.Form BubbleForm = businessObjectInfo.CurrentForm;
            ITeam teamUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
            teamUdo.LoadFromForm(BubbleForm);
            teamUdo.LoadToForm(BubbleForm);
            // A form in view mode keeps that mode; any other mode is set to OK mode.
            if (BubbleForm.Mode != BoFormMode.fm_VIEW_MODE)
                BubbleForm.Mode = BoFormMode.fm_OK_MODE;

        }
        /// <summary>
        /// Restricts these data events to the Team form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Team";
        }

        public TeamDataEventHandler()
        {
        }
    }
}
