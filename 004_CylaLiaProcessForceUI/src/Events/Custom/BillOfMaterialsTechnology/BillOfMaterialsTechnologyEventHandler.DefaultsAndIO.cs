/*
 * Handles edits on the bill-of-materials technology form. It keeps a single roll-up default
 * routing and a single default resource, fills the input/output item combo box and the property
 * table for the chosen routing operation, and removes the selected output lines. Most handlers
 * build a bill-of-materials document from the form, change its routing or input/output lines, and
 * write it back, with the form frozen so it does not repaint part-way. The fill methods read their
 * filters from the "OBPRtgUDS", "OBPoprUDS", "OBDirUDS" and "OBItmUDS" user data sources, so those
 * must be set first. Both bool handlers always return false.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools;
using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads only the item named by ItemUID into a new document and makes the routing on the
        /// event row the only roll-up default. The row is 1-based, so clicking row 3 marks routing
        /// index 2.
        /// </summary>
        private bool RoutingIsRollUpDefaultChanged(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials);
                bom.LoadFromForm(form, new string[] { itemEvent.ItemUID });

                // Every routing is cleared to "N" first, so a default set earlier on another line
                // does not survive next to the new one.
                for (int ix = 0; ix < bom.Routings.Count; ix++)
                {
                    bom.Routings.SetCurrentLine(ix);
                    bom.Routings.U_IsRollUpDefault = "N";
                }

                bom.Routings.SetCurrentLine(itemEvent.Row - 1);
                bom.Routings.U_IsRollUpDefault = "Y";

                // Only the same item is written back, which leaves the rest of the form untouched.
                bom.LoadToForm(form, new string[] { itemEvent.ItemUID });

                return false;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        private bool ResourceIsDefaultChanged(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Nothing changes in view mode.
            if (form.Mode == BoFormMode.fm_VIEW_MODE)
                return false;
            try
            {
                form.Freeze(true);
                SAPbouiCOM.Grid grid = form.Items.Item(itemEvent.ItemUID).Specific;
                SAPbouiCOM.DataTable dataTable = grid.DataTable;
                // Grid rows and data table rows can differ, so the clicked grid row is mapped to
                // its data table row before any value is read.
                int curRow = grid.GetDataTableRowIndex(itemEvent.Row);
                dynamic currentIsDefault = dataTable.GetValue("U_IsDefault", curRow);
                dynamic currentResource = dataTable.GetValue("U_RscCode", curRow);
                // A row that is already the default, or a row with no resource code, is left as it
                // is.
                if (currentIsDefault.Trim() == "Y" || string.IsNullOrEmpty(currentResource))
                    return false;

                // Writes "Y" to the clicked row and "N" to every other row. With four rows and
                // curRow 1 the result is N, Y, N, N.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    dataTable.SetValue("U_IsDefault", i, curRow == i ? "Y" : "N");
                }
                return false;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        private void FillRoutingIOItemComboBox(SAPbouiCOM.Form form, IBillOfMaterial bom = null)
        {
            string RtgCode = form.DataSources.UserDataSources.Item("OBPRtgUDS").Value.Trim();
            string OprCode = form.DataSources.UserDataSources.Item("OBPoprUDS").Value.Trim();
            // Any direction value other than "I" is treated as output.
            ItemDirection direction = form.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim() == "I" ? ItemDirection.Input : ItemDirection.Output;
            ComboBox oItemsCbx = form.Items.Item("OBItmCbx").Specific as ComboBox;

            UITools.ClearComboBox(oItemsCbx, "0", "");

            // A document passed in by the caller is reused; otherwise the whole form is loaded
            // into a new one.
            if (bom == null)
            {
                bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                bom.LoadFromForm(form);
            }
            for (int ix = 0; ix < bom.RoutingsOperationInputOutput.Count; ix++)
            {
                bom.RoutingsOperationInputOutput.SetCurrentLine(ix);
                // Each line matching the routing, routing-operation code and direction becomes an
                // entry whose value is U_IOOprCode and whose description is the item code.
                if (bom.RoutingsOperationInputOutput.U_RtgCode == RtgCode)
                {
                    if (bom.RoutingsOperationInputOutput.U_RtgOprCode.ToString() == OprCode && bom.RoutingsOperationInputOutput.U_Direction == direction)
                    {
                        oItemsCbx.ValidValues.Add(bom.RoutingsOperationInputOutput.U_IOOprCode.ToString(), bom.RoutingsOperationInputOutput.U_ItemCode);
                    }
                }
            }
        }

        private void FillRoutingIOPropertiesDataTable(SAPbouiCOM.Form frm)
        {
            string RtgCode = frm.DataSources.UserDataSources.Item("OBPRtgUDS").Value.Trim();
            string OprCode = frm.DataSources.UserDataSources.Item("OBPoprUDS").Value.Trim();
            string Direction = frm.DataSources.UserDataSources.Item("OBDirUDS").Value.Trim();
            string IoOPrCode = frm.DataSources.UserDataSources.Item("OBItmUDS").Value.Trim();
            Dictionary<string, string> whereParams = new Dictionary<string, string>();
            whereParams.Add("U_RtgCode", RtgCode);
            whereParams.Add("U_RtgOprCode", OprCode);
            whereParams.Add("U_IOOprCode", IoOPrCode);

            DBDataSource dbDataSourceLines = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM15");

            SAPbouiCOM.DataTable internalDatatable = frm.DataSources.DataTables.Item("OBPprpDT");
            // The rows are cleared first so that rows from an earlier selection do not remain.
            internalDatatable.Rows.Clear();

            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(internalDatatable, dbDataSourceLines, whereParams, null);

            // Fills the PrpName column by passing each U_PrpCode to GetIOPropertyCode.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(internalDatatable, "U_PrpCode", "PrpName", GetIOPropertyCode);
        }

        /// <summary>
        /// Returns the property name for the given code, not a code.
        /// </summary>
        private string GetIOPropertyCode(string Code)
        {
            return ItemUtils.Technology.GetIOPropertyName(string.Empty, Code);
        }

        /// <summary>
        /// Deletes from the document each input/output line that matches the routing keys and whose
        /// U_IOOprCode appears in any row of the "OBSelOutGr" grid. It then recalculates ratios,
        /// writes the document back and refreshes the selected-outputs table.
        /// </summary>
        private void ClarSelectedOutItems(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                var oGrid = form.Items.Item("OBSelOutGr").Specific as SAPbouiCOM.Grid;
                // An empty grid returns before any document is loaded; the finally block still
                // unfreezes the form.
                if (oGrid.Rows.Count == 0)
                    return;

                IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                bom.LoadFromForm(form);

                var dt = oGrid.DataTable;

                // The routing, operation and routing-operation codes come from the first grid row
                // alone and are applied to every row.
                int row = 0;

                string RtgCode = dt.GetValue("U_RtgCode", row);
                string OprCode = dt.GetValue("U_OprCode", row);
                int RtgOprCode = dt.GetValue("U_RtgOprCode", row);

                List<int> outputRtgOprCodes = new List<int>();

                for (int i = 0; i < oGrid.Rows.Count; i++)
                {
                    int newRtgOprCode = dt.GetValue("U_IOOprCode", i);
                    outputRtgOprCodes.Add(newRtgOprCode);
                }

                var removedNumbers = new List<int>();
                // Each deleted line's routing code, item type and base line are kept and passed to
                // CalculateRatioAuto after the rows are removed.
                var deletedLineInfo = new List<Tuple<string, ManufacturingComponentType, int>>();

                for (int i = 0; i < bom.RoutingsOperationInputOutput.Count; i++)
                {
                    bom.RoutingsOperationInputOutput.SetCurrentLine(i);
                    if (bom.RoutingsOperationInputOutput.U_RtgCode == RtgCode
                        && bom.RoutingsOperationInputOutput.U_OprCode == OprCode
                        && bom.RoutingsOperationInputOutput.U_RtgOprCode == RtgOprCode
                        && outputRtgOprCodes.Contains(bom.RoutingsOperationInputOutput.U_IOOprCode))
                    {
                        removedNumbers.Add(i);

                        deletedLineInfo.Add(
                            Tuple.Create(
                                bom.RoutingsOperationInputOutput.U_RtgCode,
                                bom.RoutingsOperationInputOutput.U_ItemType,
                                bom.RoutingsOperationInputOutput.U_BaseLine));
                    }
                }
                // Deleting from the highest index down keeps lower indexes valid. With matches at
                // 1 and 4, index 4 goes first; deleting 1 first would shift the other line to 3.
                removedNumbers.Reverse();

                foreach (var number in removedNumbers)
                {
                    bom.RoutingsOperationInputOutput.DelRowAtPos(number);
                }

                CalculateRatioAuto(bom, deletedLineInfo);

                ((IUIBillOfMaterial)bom).LoadToFormWithourRefreshingComboBoxes(form);

                // Refills "OBSelOut" from the output-direction lines of "@DORBEFEN_BOM14" for the
                // same routing operation, so it matches the lines left in the document.
                var datatable = form.DataSources.DataTables.Item("OBSelOut");
                datatable.Rows.Clear();

                Dictionary<string, string> whereParams = new Dictionary<string, string>();
                whereParams.Add("U_RtgCode", RtgCode);
                whereParams.Add("U_OprCode", OprCode);
                whereParams.Add("U_RtgOprCode", RtgOprCode.ToString());
                whereParams.Add("U_Direction", "O");

                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");

                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(datatable, dbDataSource, whereParams, null);

                // Moving from OK to update mode marks the form as changed, so the deletions can be
                // saved.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
