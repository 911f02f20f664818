/*
 * Handles context-menu clicks for the DORBEFEN_ADDMORROWS event by adding an empty row to the
 * current form's "Data" data table, or by removing a row from it. Any failure inside either branch
 * is swallowed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults {
  [EnableEvent("DORBEFEN_ADDMORROWS")]
  class AddRowsContextMenuEventHandler : ApplicationContextMenuEvent {
    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent) {
      try {
        if (menuEvent.MenuUID.StartsWith("DORBEFEN_ADDMORROWS_Add_Row")) {
          try {
            menuEvent.CurrentForm.DataSources.DataTables.Item("Data").Rows.Add();
          }
          catch (Exception ex) { }
        }
        else if (menuEvent.MenuUID.StartsWith("DORBEFEN_ADDMORROWS_Delete_Row")) {
          try {
            int row = -1;
            // The row index is the text after the last '|' in the menu UID, so a UID ending in
            // "|3" removes row 3.
            int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out row);
            if (row != -1)
              menuEvent.CurrentForm.DataSources.DataTables.Item("Data").Rows.Remove(row);
          }
          catch (Exception ex) { }
        }
      }
      catch (Exception ex) {
        throw;
      }
    }
  }
}
