/*
 * Handles a toggle of the time-calculation cell in a grid row: it reads the row's routing,
 * operation, direction and input/output keys, finds the matching input/output line on the
 * manufacturing order stored for the form, and sets that line's time-calculation flag. It then
 * refills the selected-outputs and selected-inputs tables through FillSelectedItems.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Tools;
  using CylaLia.ProcessForce.UI;
  

  internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent {
    public void TimeCalculationCbChecked(string FormUID, PItemEvent itemEvent) {
      SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
      try {
        oForm.Freeze(true);
        SAPbouiCOM.Grid grid = (SAPbouiCOM.Grid)oForm.Items.Item(itemEvent.ItemUID).Specific;
        SAPbouiCOM.DataTable dt = grid.DataTable;
        // Converts the grid's visual row into the data table's row index before any values are
        // read.
        int row = grid.GetDataTableRowIndex(itemEvent.Row);
        dynamic rtgcode = dt.GetValue("U_RtgCode", row).Trim();
        dynamic oprCode = dt.GetValue("U_OprCode", row).Trim();
        dynamic rtgoprcode = dt.GetValue("U_RtgOprCode", row).ToString().Trim();
        dynamic direction = dt.GetValue("U_Direction", row).Trim();
        dynamic iOOPRcode = dt.GetValue("U_IOOprCode", row).ToString().Trim();
        String selectedValue = dt.GetValue(itemEvent.ColUID, row).Trim();
        var MaO = (ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder)FormDataHolder.GetResource(FormUID, "udo");
        // All four keys must match. If no line matches, nothing is updated, but both tables are
        // still refilled.
        var routingOperationInputOutput = MaO.RoutingOperationInputOutput
                                          .FirstOrDefault(p => p.U_RtgCode == rtgcode && p.U_RtgOprCode.ToString().Equals(rtgoprcode) && p.U_Direction == GetItemDirectionFormString(direction) && p.U_IOOprCode.ToString().Equals(iOOPRcode));

        if (routingOperationInputOutput != null) {
          // Only "Y" sets yes; any other cell value sets no.
          routingOperationInputOutput.U_InTimeCalc = selectedValue == "Y" ? API.Enumerators.YesNoType.yntYes : API.Enumerators.YesNoType.yntNo;
        }

        SAPbouiCOM.DataTable dtOutputs = oForm.DataSources.DataTables.Item("OBSelOut");
        var filter = new Dictionary<string, string>();
        filter.Add("U_OprCode", oprCode);
        filter.Add("U_RtgOprCode", rtgoprcode);
        filter.Add("U_Direction", "O");

        FillSelectedItems(filter, MaO, dtOutputs);

        SAPbouiCOM.DataTable dtInputs = oForm.DataSources.DataTables.Item("OBSelIN");
        // Reuses the same filter and changes only the direction, from outputs ("O") to inputs
        // ("I").
        filter["U_Direction"] = "I";
        FillSelectedItems(filter, MaO, dtInputs);
      }

      finally {
        // Unfreezing in finally keeps the form from staying frozen if an exception is thrown.
        oForm.Freeze(false);
      }
    }
  }
}
