/*
 * Handles context-menu clicks on the team form. Before menus 1281 and 1282 run, three name data
 * sources are cleared. After a click, the copy menu duplicates the form and marks the team code
 * with an underscore, and matrix Add or Delete changes a row and then disposes the menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Empties the three name data sources before either menu's own action runs.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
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
                // After duplicating, the form is read into a fresh team document so the code can
                // be edited and written back.
                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);
                API.Documents.Team.ITeam currentDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
                (currentDoc as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                // A 5-character code TEAM1 becomes TEAM1_, while a code of 20 or more characters
                // keeps its length with its last character replaced by an underscore.
                if (currentDoc.U_TeamCode.Length <= 19)
                    currentDoc.U_TeamCode = string.Format("{0}{1}", currentDoc.U_TeamCode, "_");
                else
                    currentDoc.U_TeamCode = string.Format("{0}{1}", currentDoc.U_TeamCode.Substring(0, currentDoc.U_TeamCode.Length - 1), "_");
                (currentDoc as API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
            }
            // Checked independently of the copy branch; each row helper gets a fresh team
            // document, and the menu is disposed after the row change returns.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
