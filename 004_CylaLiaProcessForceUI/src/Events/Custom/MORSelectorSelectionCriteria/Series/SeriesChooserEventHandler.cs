/*
 * Acts when button "1" on a DORBEFEN_MORSSCSC form is clicked. It copies each grid row marked "y"
 * in its "choose" column into the "series" data table of a parent form, whose ID is read from
 * FormDataHolder under "MORSelectorSC". Pressing a "choose" cell puts the form into OK mode, and
 * HandleEvent limits handling to that form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSelectorSelectionCriteria.Series {
  [EnableEvent("DORBEFEN_MORSSCSC")]
  partial class SeriesChooserEventHandler : ApplicationItemEvent {
    public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) {
      try {
        if (itemEvent.ItemUID.Equals("1")) {
          var gridDataTable = (itemEvent.CurrentForm.Items.Item("dataView").Specific as Grid).DataTable;
          var rowCount = gridDataTable.Rows.Count;
          var parentID = (string)FormDataHolder.GetResource("MORSelectorSC", nameof(parentID));
          var parentForm = ConnectionHolder.Application.Forms.Item(parentID);
          var dataTable = GetDateTableByFormAndUid(parentForm, "series");
          // Clearing first means the parent table ends up holding only the current selection, with
          // deselected series dropped.
          dataTable.Rows.Clear();
          for (int row = 0; row < rowCount; row++) {
            // The comparison ignores case, so both "Y" and "y" count as chosen.
            if (((string)gridDataTable.GetValue("choose", row)).Equals("y", StringComparison.OrdinalIgnoreCase)) {
              int code = (int)gridDataTable.GetValue("code", row);
              string series = (string)gridDataTable.GetValue("series", row);
              dataTable.Rows.Add();
              // After Add the new row is the last one, so with two chosen rows the second is
              // written at index 1.
              dataTable.SetValue("code", dataTable.Rows.Count - 1, code);
              dataTable.SetValue("series", dataTable.Rows.Count - 1, series);
            }
          }
        }
      }
      catch (Exception ex) {
        throw;
      }
    }

    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
      try {
        if (itemEvent.ColUID.Equals("choose")) {
          itemEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
        }
      }
      catch (Exception ex) {
        throw;
      }
    }

    /// <summary>
    /// A non-null _dataTable is returned whatever form or uid is passed. A failed lookup is
    /// rethrown as a plain Exception carrying only the message.
    /// </summary>
    private DataTable GetDateTableByFormAndUid(Form parentForm, string dataTableUid) {
      if (_dataTable != null) {
        return _dataTable;
      }
      try {
        return parentForm.DataSources.DataTables.Item(dataTableUid);
      }
      catch (Exception ex) {
        throw new Exception(ex.Message);
      }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent) {
      try {
        // Only events from the DORBEFEN_MORSSCSC form type are handled.
        bool bubble = itemEvent.FormTypeEx.Equals("DORBEFEN_MORSSCSC");
        return bubble;
      }
      catch (Exception ex) {
        throw;
      }
    }
  }
}
