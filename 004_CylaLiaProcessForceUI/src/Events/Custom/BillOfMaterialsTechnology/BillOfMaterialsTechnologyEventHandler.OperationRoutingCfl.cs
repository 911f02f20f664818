/*
 * Handles choose-from-list picks and combo box changes on the bill of materials technology form.
 * The choose-from-list handlers first write the grids back to the form's DB data sources. They
 * then load a bill of materials document from the form, change its routing or routing operation
 * lines from the chosen rows, and load the document back into the form. The two combo handlers
 * share the "OperPrpDT" data table and the "@DORBEFEN_BOM13" DB data source: each copies the shown
 * property rows back before rebuilding the view for the selected routing and operation. Both combo
 * handlers freeze the form and unfreeze it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Tools;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using BillOfMaterialRouting = CylaLia.ProcessForce.API.Documents.BillOfMaterials.BillOfMaterialRoutings;

    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Puts the first chosen operation on the clicked grid row's routing operation line, and
        /// adds every further chosen operation as another line of the same routing.
        /// </summary>
        private void CFLOperations(PItemEvent itemEvent, DataTable dt)
        {
            IBillOfMaterial document = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterial);
            Form frm = itemEvent.CurrentForm;
            int rowIndex = itemEvent.Row;
            // The grid row number is mapped to its data table row, so the values below are read
            // from the row the user clicked.
            rowIndex = (frm.Items.Item("OprGrd").Specific as Grid).GetDataTableRowIndex(rowIndex);
            DataTable dataTable = frm.DataSources.DataTables.Item("OprGrdDT");
            // The grids are written back without being emptied, so LoadFromForm sees the user's
            // latest edits.
            SaveAllDataTablesToDbDataSource(frm, false);
            document.LoadFromForm(frm, true);
            // These three values identify the edited line in the document, so they are read before
            // anything is changed.
            string currentRoutingCode = dataTable.GetValue("U_RtgCode", rowIndex);
            string currentOperationCode = dataTable.GetValue("U_OprCode", rowIndex);
            int currentOperationSequence = dataTable.GetValue("U_RtgOprCode", rowIndex);
            int i = dt.Rows.Count;

            for (int j = 0; j < i; j++)
            {
                if (j == 0)
                {
                    for (int k = 0; k < document.RoutingOperations.Count; k++)
                    {
                        document.RoutingOperations.SetCurrentLine(k);
                        // A line must match on routing code, sequence and old operation code; if
                        // no line matches, the first chosen row is not applied.
                        if (document.RoutingOperations.U_RtgCode == currentRoutingCode && document.RoutingOperations.U_RtgOprCode == currentOperationSequence && document.RoutingOperations.U_OprCode == currentOperationCode)
                        {
                            document.RoutingOperations.U_OprCode = string.Empty;
                            document.RoutingOperations.U_OprCode = dt.GetValue("U_OprCode", 0);
                            break;
                        }
                    }
                }
                else
                {
                    // A further row reuses the last line when its operation code is empty and
                    // otherwise adds a line. For example, with three chosen rows, row 0 replaces
                    // the clicked line and rows 1 and 2 each go at the end.
                    document.RoutingOperations.SetCurrentLine(document.RoutingOperations.Count - 1);
                    if (!string.IsNullOrEmpty(document.RoutingOperations.U_OprCode))
                    {
                        document.RoutingOperations.Add();
                    }

                    // Only the routing code and operation code are set on these lines.
                    document.RoutingOperations.U_RtgCode = currentRoutingCode;
                    document.RoutingOperations.U_OprCode = dt.GetValue("U_OprCode", j);
                }
            }
            document.LoadToForm(frm);
            RefreshSelectedRouting(frm, false);
        }

        /// <summary>
        /// Writes the chosen routings into the Routings matrix starting at the clicked row. The row
        /// is 1-based, so line index Row - 1 is the first line written.
        /// </summary>
        private void RoutingCFL(PItemEvent itemEvent, DataTable dt)
        {
            IBillOfMaterial document = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterial);
            Form frm = itemEvent.CurrentForm;
            // The grids are emptied once written back, so the lines of a routing replaced that they show are not
            // written back again when the selection is shown anew below.
            SaveAllDataTablesToDbDataSource(frm, true);
            document.LoadFromForm(frm, true);
            Matrix oMatrix = frm.Items.Item("Routings").Specific as Matrix;
            // The selected row is read before the matrix is reloaded and is used afterwards to
            // raise the selection change again.
            int nextSelectedRow = oMatrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
            int i = dt.Rows.Count;

            for (int j = 0; j <= i - 1; j++)
            {
                if (j > 0)
                {
                    // For example, with Row 3, two chosen rows and five lines, j = 0 overwrites
                    // index 2 and j = 1 inserts at index 3, pushing later lines down. On the last
                    // row the extra lines are appended instead.
                    if (itemEvent.Row < document.Routings.Count)
                    {
                        document.Routings.AddRowAtPos((itemEvent.Row - 1) + j);
                    }
                    else
                    {
                        document.Routings.Add();
                    }
                }
                
                document.Routings.SetCurrentLine((itemEvent.Row - 1) + j);
                try
                {
                    document.Routings.U_RtgCode = string.Empty;
                    document.Routings.U_RtgCode = dt.GetValue("U_RtgCode", j).ToString();
                    (document.Routings as BillOfMaterialRouting).RtgName = dt.GetValue("U_RtgName", j).ToString();
                }
                catch (UDOException e)
                {
                    // A failing row is reported on the status bar and the loop goes on, so the
                    // other chosen routings are still written.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
            }

            document.LoadToForm(frm);
            int currentRow = nextSelectedRow;
            // Matrix rows are 1-based, so a value above zero means a row was selected.
            if (currentRow > 0)
            {
                SelectionChanged(currentRow, -1, "Routings", frm.UniqueID);
            }
        }

        /// <summary>
        /// Rebuilds the operation combo on the properties tab for the routing now selected, after
        /// saving the properties shown for the previous choice.
        /// </summary>
        private void Routings_PropertiesForOperationTab_RoutingComboBoxChanged(Form frm)
        {
            try
            {
                frm.Freeze(true);

                DataTable dtOperationPropertiesDataSource = frm.DataSources.DataTables.Item("OperPrpDT");
                UserDataSource uOperationCodeDataSource = frm.DataSources.UserDataSources.Item("OprOpPrpDS");
                UserDataSource uRoutingCodeDataSource = frm.DataSources.UserDataSources.Item("RtgOpPrpDS");
                DBDataSource DbPropertyDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");

                // The shown property rows are written back, keyed by property, routing, operation
                // and sequence, before the grid is cleared and their data would be lost.
                if (dtOperationPropertiesDataSource.Rows.Count > 0)
                {
                    var propertiesKeys = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOperationPropertiesDataSource, DbPropertyDataSource, propertiesKeys, "");
                }

                dtOperationPropertiesDataSource.Rows.Clear();
                ComboBox operationComboBox = frm.Items.Item("operOPCbx").Specific as ComboBox;
                UITools.ClearComboBox(operationComboBox, "0", "");
                // "0" is the placeholder for no operation, and the other combo handler tests for
                // it before loading properties.
                uOperationCodeDataSource.Value = "0";

                string currentlySelectedRoutingCode = uRoutingCodeDataSource.Value.Trim();
                IBillOfMaterial document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterial) as IBillOfMaterial;
                document.LoadFromForm(frm);

                var operationNames = this.GetOperationNames(document);

                for (int i = 0; i < document.RoutingOperations.Count; i++)
                {
                    document.RoutingOperations.SetCurrentLine(i);
                    // Lines with a U_RtgOprCode of 0 are left out. Each entry's value is
                    // U_RtgOprCode and its text is the operation name with U_OprSequence in
                    // brackets, e.g. "Cutting (10)".
                    if (document.RoutingOperations.U_RtgCode == currentlySelectedRoutingCode && document.RoutingOperations.U_RtgOprCode != 0)
                    {
                        operationComboBox.ValidValues.Add(document.RoutingOperations.U_RtgOprCode.ToString()
                            , string.Format("{0} ({1})",operationNames[document.RoutingOperations.U_OprCode],document.RoutingOperations.U_OprSequence));
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Shows the stored properties of the selected routing operation after first writing back
        /// the rows currently shown.
        /// </summary>
        private void RoutingsPropertiesForOperationTabOperationComboBoxChanged(Form frm)
        {
            try
            {
                frm.Freeze(true);

                DataTable dtOperationPropertiesDataSource = frm.DataSources.DataTables.Item("OperPrpDT");
                UserDataSource uOperationCodeDataSource = frm.DataSources.UserDataSources.Item("OprOpPrpDS");
                UserDataSource uRoutingCodeDataSource = frm.DataSources.UserDataSources.Item("RtgOpPrpDS");
                DBDataSource dbPropertyDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");

                if (dtOperationPropertiesDataSource.Rows.Count > 0)
                {
                    var propertiesKeys = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOperationPropertiesDataSource, dbPropertyDataSource, propertiesKeys, "");
                    dtOperationPropertiesDataSource.Rows.Clear();
                }

                string currentlySelectedRoutingCode = uRoutingCodeDataSource.Value.Trim();
                string currentlySelectedOperationCode = uOperationCodeDataSource.Value.Trim();

                // Properties are loaded only when both a routing and an operation are selected. If
                // either is "0", the grid stays empty.
                if (currentlySelectedOperationCode != "0" && currentlySelectedRoutingCode != "0")
                {
                    Dictionary<string, string> keys = new Dictionary<string, string>();
                    keys.Add("U_RtgCode", currentlySelectedRoutingCode);
                    keys.Add("U_RtgOprCode", currentlySelectedOperationCode);

                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtOperationPropertiesDataSource, dbPropertyDataSource, keys, null);
                    // The PrpName column is not stored. It is filled row by row from U_PrpCode
                    // through GetOperationPropertyName.
                    DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dtOperationPropertiesDataSource, "U_PrpCode", "PrpName", GetOperationPropertyName);
                }

                // This runs even when nothing was loaded above.
                FillWordCodesNamesOperation(frm.DataSources.DataTables.Item("OperPrpDT"));
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Resolves a property code to its name for FillDynamicValuesForDataTable, passing an empty
        /// string as the first argument.
        /// </summary>
        public static string GetOperationPropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetOperationPropertyName(string.Empty, propertiesCode);
        }
    }
}
