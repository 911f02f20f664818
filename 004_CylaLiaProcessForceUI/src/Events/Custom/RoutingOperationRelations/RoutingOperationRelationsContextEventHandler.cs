/*
 * Handles the delete-row entry of the routing operation relations context menu after it is
 * clicked. It maps the clicked grid row to its operation code and removes the matching relation
 * from the manager stored for the form. It then reloads the lines, switches the form to update
 * mode and disposes the context menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    internal class RoutingOperationRelationsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_RtgOprRel_Delete_Row"))
            {
                // The manager is stored under the form's unique ID with a fixed key, so each open
                // form edits its own relations.
                var mgr = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "RtgRelManager")
                    as RoutingOperationRelationManager;
                var id = -1;
                // The clicked row is the last part of the entry's UID ("..._Delete_Row|form|row").
                int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out id);
                if (id >= 0)
                {
                    var item = menuEvent.CurrentForm.Items.Item("oprGrd");
                    Grid grd = item.Specific;
                    // The row index picks the operation code from the grid's data table, and
                    // relations are then matched by this code rather than by row position.
                    string value = grd.DataTable.GetValue("OprCode", id);
                    var index = -1;
                    // The loop has no break, so when several relations share the code, the last
                    // matching line is the one deleted.
                    for (var i = 0; i < mgr.Relations.Count; i++)
                    {
                        mgr.Relations.SetCurrentLine(i);
                        if (mgr.Relations.OprCode == value)
                        {
                            index = i;
                        }
                    }
                    mgr.Relations.DelRowAtPos(index);
                }
                mgr.LoadLines(menuEvent.CurrentForm);
                // After the lines are reloaded, switching to update mode flags the form as
                // changed.
                menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
