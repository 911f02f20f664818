/*
 * After a data-selection pick on the DORBEFEN_OBOMTech form, copies the picked row's operation
 * code and line number into the overlay columns of the grid row that opened the selection, then
 * recomputes the overlay sequence, all while the form is frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_OBOMTech")
            {
                // Only the first picked row is used; an empty selection yields a default pair
                // whose Value is null, which skips everything below.
                KeyValuePair<int, Dictionary<string, object>> dataRow = evargs.Values.FirstOrDefault();
                if (dataRow.Value != null)
                {
                    var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                    try
                    {
                        form.Freeze(true);
                        // Editing in OK mode would leave the form unsaved-looking, so it moves to
                        // update mode.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        var opCode1 = dataRow.Value["U_OprCode"];
                        var lin = dataRow.Value["U_LineNum"];
                        Grid grid = (Grid)form.Items.Item(evargs.ItemUID).Specific;
                        // Grid rows and data table rows can differ, so the grid row is mapped
                        // before writing.
                        int row = grid.GetDataTableRowIndex(evargs.Row);
                        grid.DataTable.SetValue("U_OprOverlayCode", row, opCode1);
                        grid.DataTable.SetValue("U_OprOverlayId", row, lin);
                        // Runs after both overlay values are written, so the sequence sees them.
                        FillDynamiclyOperationOverlaySequence(grid.DataTable);
                    }
                    finally { form.Freeze(false); }
                }
            }
        }
    }
}
