/*
 * Holds helpers and a key handler for the manufacturing order form. Two overloads decide whether
 * an operation still relies on the header quantity: one reads an order object, the other reads the
 * form's data sources. The other helpers switch grid column editability or lock selected operation
 * matrix columns on rows that have left the "NS" status. After a key press in the remarks or
 * journal field, the form is reapplied by its status combo when its mode has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using ComboBox = SAPbouiCOM.ComboBox;
using Form = SAPbouiCOM.Form;
using Grid = SAPbouiCOM.Grid;
using Item = SAPbouiCOM.Item;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
  [EnableEvent("DORBEFEN_ManufacOrd")]
  internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
  {
    #region Tools

    /// <summary>
    /// Returns false once the header actual quantity is positive. Otherwise it returns true only
    /// when no filled input/output row of this operation has U_InTimeCalc set to Yes.
    /// </summary>
    public static bool OperationHasHeaderQuentity(Form frm, int RtgOpr,API.Documents.ManufacturingOrder.IManufacturingOrder mor)
    {

      var moHeader = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
      if (DoubleConverter.Converter.Convert(moHeader.GetValue("U_ActualQty", 0).Trim()) > 0)
        return false;

      // True when the count is zero, meaning no matching row exists.
      var operationExists = mor.RoutingOperationInputOutput.Count(p => (p as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled() && p.U_RtgOprCode == RtgOpr && p.U_InTimeCalc == YesNoType.Yes) == 0;

      return operationExists;
    }
    /// <summary>
    /// Applies the same rule straight from the form's MOR14 buffer, comparing the operation code as
    /// text and the flag against "Y".
    /// </summary>
    public static bool OperationHasHeaderQuentity(Form frm, int RtgOpr)
    {

      var moHeader = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
      if (DoubleConverter.Converter.Convert(moHeader.GetValue("U_ActualQty", 0).Trim()) > 0)
        return false;

      var operationInput = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR14");

      // The first matching row ends the scan with false.
      for (int currentRow = 0; currentRow < operationInput.Size; currentRow++)
      {

        if (operationInput.GetValue("U_RtgOprCode", currentRow).Trim() == RtgOpr.ToString() &&
            operationInput.GetValue("U_InTimeCalc", currentRow).Trim() == "Y")
          return false;
      }
      return true;
    }


    public static void EnableResourceIssueCell(Form frm, bool enable)
    {

      var grid = frm.Items.Item("OprRscGrd").Specific as Grid;
      grid.Columns.Item("U_IssueType").Editable = enable;

    }

    private bool ItemIsEditable(Item item)
    {
      bool result = true;
      // Only edit, matrix and combo box items count as editable.
      if (item.Type != BoFormItemTypes.it_EDIT && item.Type != BoFormItemTypes.it_MATRIX && item.Type != BoFormItemTypes.it_COMBO_BOX)
        result = false;
      return result;
    }

    #endregion Tools
    public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
    {
      if (itemEvent.ItemUID == "remBox" || itemEvent.ItemUID == "JrnlTrnsId")
      {
        // Acts only when the stored mode was not find mode and the form's mode now differs from
        // it.
        if (modeBeforeKeyPassedAtRemarks != BoFormMode.fm_FIND_MODE && itemEvent.CurrentForm.Mode != modeBeforeKeyPassedAtRemarks)
        {
          try
          {
            // Item "9" holds the status: "FI" maps to Finished and "CL" to Closed. Any other value
            // returns early, but the finally block still unfreezes the form.
            var statusCB = itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.ComboBox;
            if (statusCB.Value == "FI")
              API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(form, ManufacturingOrderStatus.Finished, true);
            else if (statusCB.Value == "CL")
              API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(form, ManufacturingOrderStatus.Closed, true);
            else
              return;
          }
          finally
          {
            itemEvent.CurrentForm.Freeze(false);
          }
        }
        // Also unfreezes when the mode check fails.
        itemEvent.CurrentForm.Freeze(false);
      }
    }




    private void MakeOperationLinesDisable(Form frm)
    {
      Matrix operationMTX = frm.Items.Item("Operation").Specific as Matrix;
      // Pushes pending matrix edits into the bound data source before rows are read.
      operationMTX.FlushToDataSource();

      List<int> rowIndexToDisable = new List<int>();
      frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
      for (int i = 0; i < operationMTX.RowCount; i++)
      {
        // Matrix cells use 1-based rows, so i + 1 is passed.
        var cb = operationMTX.GetCellSpecific("U_Status", i + 1) as ComboBox;
        if (cb.Value != "NS")
          rowIndexToDisable.Add(i);
      }
      // Only these columns are toggled; other columns keep their current setting.
      string[] massiveIDsToIgnore = new string[] { "U_OprCode", "OperName", "OvlCode", "Sequence", "OvlValue", "OvlID" };
      List<int> massiveIndicesToIgnore = new List<int>();

      for (int i = 0; i < operationMTX.Columns.Count; i++)
      {
        string colUID = operationMTX.Columns.Item(i).UniqueID;
        if (massiveIDsToIgnore.Contains(colUID))
        {
          massiveIndicesToIgnore.Add(i);
        }
      }

      for (int i = 0; i < operationMTX.RowCount; i++)
        foreach (int position in massiveIndicesToIgnore)
          operationMTX.CommonSetting.SetCellEditable(i + 1, position, !rowIndexToDisable.Contains(i));

    }

  }



}
