/*
 * Handles menu clicks on the team form in three cases. Before either of two standard menus runs,
 * it blanks three user data sources. After the custom copy menu, it duplicates the form data and
 * reloads the form into a Team document. It then marks the team code with an underscore and writes
 * the document back. After a matrix context-menu choice, it adds or deletes a row through a new
 * Team document and then disposes the context menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamContextMenuEventHandler : ApplicationContextMenuEvent
    {
        override public void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The three name data sources are cleared before either menu's own action runs, so
            // they start empty.
            if (menuEvent.MenuUID=="1282" || menuEvent.MenuUID == "1281")
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
        }

        override public void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "teamCopyMn")
            {
                // Duplication comes first so that LoadFromForm reads the duplicated form values
                // into the document.
                FormDataDuplicator.Duplicate(menuEvent.CurrentForm);

                ITeam teamDoc=UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as ITeam;

                
                (teamDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                // A code of up to 19 characters gains a trailing underscore, e.g. "TEAM1" becomes
                // "TEAM1_". A longer code has its last character replaced, e.g. a 20-character
                // code stays 20 long, ending in "_". An empty code becomes "_".
                if (teamDoc.U_TeamCode.Length <= 19)
                {
                    teamDoc.U_TeamCode = string.Format("{0}{1}", teamDoc.U_TeamCode, "_");
                }
                else
                {
                    teamDoc.U_TeamCode = string.Format("{0}{1}", teamDoc.U_TeamCode.Substring(0, teamDoc.U_TeamCode.Length - 1), "_");
                }

                (teamDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
            }

            // Each branch passes a fresh Team document to the manager and then disposes the
            // context menu. Any other event type leaves the menu untouched.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as ITeam);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as ITeam);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
