/*
 * Dispatches item events for the form type named in the class attribute to the handlers in the
 * other parts of this partial class. After a combo box value changes, its item UID decides which
 * handler runs. Before the routing combo on the instructions tab changes, the instructions are
 * first written into user data sources. Clicks on the Routings default columns and on row headers
 * are handled in this file. Selected rows are tracked per item in user data sources, and a changed
 * selection is reported to SelectionChanged. Double-clicking item 14 opens the master data form
 * for the header's Code.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Data;
using SAPGrid = SAPbouiCOM.Grid;
using SAPMatrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a real change of value does any work, so picking the same entry again is
            // ignored.
            if (itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                // Each combo UID maps to one handler that receives the form; any other UID falls
                // through with no action.
                switch (itemEvent.ItemUID)
                {
                    case "rtgOPCbx":
                        Routings_PropertiesForOperationTab_RoutingComboBoxChanged(form);
                        break;

                    case "operOPCbx":
                        RoutingsPropertiesForOperationTabOperationComboBoxChanged(form);
                        break;

                    case "rtgRPCbx":
                        RoutingsResourcePropertiesTabRoutingComboBoxChanged(form);
                        break;

                    case "operRPCbx":
                        RoutingsResourcePropertiesTabOperationComboBoxChanged(form);
                        break;

                    case "resRPCbx":
                        RoutingsResourcePropertiesTabResourceComboBoxChanged(form);
                        break;

                    case "rtgInCbx":
                        RoutingsInformationsTabRoutingComboBoxChanged(form);
                        break;

                    case "rtgOBCbx":
                        OperationBindRoutingComboBoxChanged(form);
                        break;

                    case "rtgOBPCbx":
                        OperationBindPropertiesComboBoxChanged(form);
                        break;

                    case "oprOBCbx":
                        OperationBindOperationComboBoxChanged(form);
                        break;

                    case "OBPoprCbx":
                        OperationBindPropertiesTabOperationComboBoxChanged(form);
                        break;

                    case "OBDirCbx":
                        OperationBindPropertiesTabDirectionComboBoxChanged(form);
                        break;

                    case "OBItmCbx":
                        OperationBindPropertiesTabItemComboBoxChanged(form);
                        break;
                }

                var udOBSelInGrd = form.Items.Item("OBSelInGrd").Specific;
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                // This runs on the before-event, so SetTechInstructionsIntoUDS sees the form while
                // the previous routing is still selected.
                if (itemEvent.ItemUID == "rtgInCbx")
                {
                    SetTechInstructionsIntoUDS(itemEvent.CurrentForm);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Row > 0 skips the title row, and view mode is excluded so the default flag changes
            // only when the form can be edited.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsDefCol" && itemEvent.Row > 0 && ConnectionHolder.Application.Forms.Item(FormUID).Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                RoutingIsDefaultChanged(itemEvent);
            }
            // Same guard as above, applied to the roll-up default column.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsRUDfCol" && itemEvent.Row > 0 && ConnectionHolder.Application.Forms.Item(FormUID).Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                RoutingIsRollUpDefaultChanged(itemEvent);
            }
            // Selection is tracked through the row-number column of the Routings matrix and the
            // row headers of the two grids.
            if ((itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "rownrcol") || ((itemEvent.ItemUID == "OprGrd" || itemEvent.ItemUID == "OBOpGrd") && itemEvent.ColUID == "RowsHeader"))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the selection is handled; the finally block
                    // unfreezes the form even if a handler throws.
                    form.Freeze(true);
                    SAPMatrix matrix = null;
                    SAPGrid grid = null;
                    // The item can be a grid or a matrix, so both casts are tried separately with
                    // failures swallowed; the one that does not match stays null.
                    try
                    {
                        grid = form.Items.Item(itemEvent.ItemUID).Specific as SAPGrid;
                    }
                    catch
                    {
                    }
                    try
                    {
                        matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPMatrix;
                    }
                    catch
                    {
                    }
                    // The last known row is stored as text in a user data source named after the
                    // item plus "SR", for example "OprGrdSR" for OprGrd.
                    var sds = form.DataSources.UserDataSources.Item($"{itemEvent.ItemUID}SR");

                    var oldRow = -1;
                    // An empty stored value means no row has been recorded yet and is treated as
                    // -1.
                    if (!string.IsNullOrEmpty(sds.Value))
                        oldRow = Convert.ToInt32(sds.Value);
                    var row = -1;
                    if (matrix != null)
                        row = matrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                    if (grid != null)
                    {
                        // A grid with nothing selected gives -1; otherwise the first row in
                        // selection order is used.
                        if (grid.Rows.SelectedRows.Count == 0)
                            row = -1;
                        else
                            row = grid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                    }
                    // SelectionChanged fires only on a real change. If "3" is stored, clicking row
                    // 3 again does nothing; clicking row 5 stores "5" and passes (5, 3).
                    if (oldRow != row)
                    {
                        sds.Value = row.ToString();
                        SelectionChanged(row, oldRow, itemEvent.ItemUID, FormUID);
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "14")
            {
                // The header data source has a single record, so Code is read at offset 0.
                var dbds = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
                // Opens form type DORBEFEN_81 for the bill of materials whose key is the header's
                // Code.
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_81", dbds.GetValue("Code", 0), ObjectTypes.cBillOfMaterials, false);
            }
        }
    }
}
