/*
 * Adds the rows picked in the input or output grid of the bill of materials form as input or
 * output lines of one routing operation. Each method checks that a routing, a routing operation
 * and at least one grid row are selected, rebuilds the bill of materials document from the form,
 * and appends one routing-operation line per selected row. It then writes the document back to the
 * form and refills a selected-items data table from @DORBEFEN_BOM14, adding sequence and name
 * values through GetSequence. The form stays frozen for the whole run and is switched from OK to
 * update mode once lines are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.UI.Tools;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        #region Methods

        /// <summary>
        /// Writes each selected row of the OBOutGrd grid to the document as an Output line of the
        /// chosen routing operation, then rebuilds the OBSelOut table.
        /// </summary>
        private void AddItemToSelectedItemsOUT(Form form)
        {            
            try
            {
                // Freezing stops the form from repainting while data sources change; the returns
                // below are inside the try, so the finally block unfreezes the form on those paths
                // too.
                form.Freeze(true);
                Grid gridControl = (Grid)form.Items.Item("OBOutGrd").Specific;
                UserDataSource RoutingOperationUDS = form.DataSources.UserDataSources.Item("RtgOprDS");
                // OBRtgUDS holds the chosen routing and RtgOprDS the chosen routing operation;
                // each missing choice shows its own translated status-bar error and leaves the
                // document unchanged.
                if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("OBRtgUDS").Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (string.IsNullOrEmpty(RoutingOperationUDS.Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (gridControl.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
               }
                // The document is created with an empty key and filled by LoadFromForm from the
                // form's current data sources, so it includes edits that are not yet saved.
                var bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                bom.LoadFromForm(form);
                // RtgOprDS holds the routing code and the routing operation number separated by
                // ';', e.g. "RTG1;20" gives RtgCode "RTG1" and RtgOprCode 20; only the number part
                // is trimmed before conversion.
                var val = RoutingOperationUDS.Value.Split(';');
                string RtgCode = val[0];
                int RtgOprCode = Convert.ToInt32(val[1].Trim());
                // Moves to the last input/output line and adds a new line only if that one is
                // already filled, so the first selected row goes into an empty line instead of
                // overwriting existing data.
                bom.RoutingsOperationInputOutput.SetCurrentLine(bom.RoutingsOperationInputOutput.Count - 1);
                if (bom.RoutingsOperationInputOutput.IsRowFilled())
                {
                    bom.RoutingsOperationInputOutput.Add();
                }
                DataTable source = gridControl.DataTable;
                for (int i = 0; i < gridControl.Rows.SelectedRows.Count; i++)
                {
                    // Rows are taken in the order the user selected them, and each grid row index
                    // is mapped to its DataTable row because the two indexes can differ.
                    int row = gridControl.GetDataTableRowIndex(gridControl.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));
                    string item = source.GetValue("U_ItemCode", row);
                    int BaseLine = source.GetValue("U_BaseLine", row);
                    string ItemType = source.GetValue("ItemType", row);
                    // Item is the default, so any ItemType code other than CP, SC or PH is stored
                    // as a plain item.
                    ManufacturingComponentType I = ManufacturingComponentType.Item;

                    switch (ItemType)
                    {
                        case "CP":
                            I = ManufacturingComponentType.CoProduct;
                            break;
                        case "SC":
                            I = ManufacturingComponentType.Scrap;
                            break;
                        case "PH":
                            I = ManufacturingComponentType.Phantom;
                            break;
                        case "IT":
                            I = ManufacturingComponentType.Item;
                            break;
                        default:
                            break;
                    }

                    // The operation code comes from the document's routing operation whose routing
                    // code and routing operation number both match the chosen operation.
                    string OprCode = bom.RoutingOperations.FirstOrDefault(p => p.U_RtgOprCode == RtgOprCode && p.U_RtgCode == RtgCode).U_OprCode;
                    bom.RoutingsOperationInputOutput.U_RtgCode = RtgCode;
                    bom.RoutingsOperationInputOutput.U_OprCode = OprCode;
                    bom.RoutingsOperationInputOutput.U_RtgOprCode = RtgOprCode;
                    bom.RoutingsOperationInputOutput.U_ItemCode = item;
                    bom.RoutingsOperationInputOutput.U_Direction = ItemDirection.Output;
                    bom.RoutingsOperationInputOutput.U_BaseLine = BaseLine;
                    bom.RoutingsOperationInputOutput.U_ItemType = I;
                    // Add is called after each row's fields are set, so each selected row is
                    // written to its own line and the next row goes into the new one.
                    bom.RoutingsOperationInputOutput.Add();
                }

                var I_Bom = (bom as IUIBillOfMaterial);
                // Pushes the changed document back to the form, including the @DORBEFEN_BOM14 data
                // source that is copied from next. This has to happen before the copy, or the new
                // lines would be missing from the table.
                I_Bom.LoadToFormWithourRefreshingComboBoxes(form);                
                // OBSelOut is the form table that lists the outputs of the chosen routing
                // operation.
                DataTable selectedOut = form.DataSources.DataTables.Item("OBSelOut");

                // Passed with @DORBEFEN_BOM14 to the copy helper; the keys are column names and
                // the values are the current routing, routing operation number and direction code
                // "O".
                Dictionary<string, string> valuesOut = new Dictionary<string, string>();
                valuesOut.Add("U_RtgCode", RtgCode);
                valuesOut.Add("U_RtgOprCode", RtgOprCode.ToString());
                valuesOut.Add("U_Direction", "O");

                DBDataSource DBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");
                // Clearing first makes the table hold only this copy, not rows left from an
                // earlier call.
                selectedOut.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(selectedOut, DBDS, valuesOut);

                // For each copied row, GetSequence takes the document, base line, item and type
                // and returns a sequence number and a name, written to U_Sequence and ItemName.
                // Rows with a type other than the four codes keep the values from the copy.
                int rowNo = selectedOut.Rows.Count;
                for (int i = 0; i < rowNo; i++)
                {
                    string item = selectedOut.GetValue("U_ItemCode", i);
                    string ItemType = selectedOut.GetValue("U_ItemType", i);
                    int BaseLine = selectedOut.GetValue("U_BaseLine", i);
                    switch (ItemType)
                    {
                        case "CP":
                            Tuple<int, string> seq = GetSequence(bom, BaseLine, item, ItemType);
                            selectedOut.SetValue("U_Sequence", i, seq.Item1.ToString());
                            selectedOut.SetValue("ItemName", i, seq.Item2.ToString());
                            break;
                        case "SC":
                            Tuple<int, string> seq2 = GetSequence(bom, BaseLine, item, ItemType);
                            selectedOut.SetValue("U_Sequence", i, seq2.Item1.ToString());
                            selectedOut.SetValue("ItemName", i, seq2.Item2.ToString());
                            break;
                        case "PH":
                            Tuple<int, string> seq3 = GetSequence(bom, BaseLine, item, ItemType);
                            selectedOut.SetValue("U_Sequence", i, seq3.Item1.ToString());
                            selectedOut.SetValue("ItemName", i, seq3.Item2.ToString());
                            break;
                        case "IT":
                            Tuple<int, string> seq4 = GetSequence(bom, BaseLine, item, ItemType);
                            selectedOut.SetValue("U_Sequence", i, seq4.Item1.ToString());
                            selectedOut.SetValue("ItemName", i, seq4.Item2.ToString());
                            break;
                        default:
                            break;
                    }
                }

                // In OK mode the form would not treat the new lines as a change, so it is moved to
                // update mode; other modes such as add mode are left as they are.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // Runs after a normal finish, an early return or an exception, so the form is
                // never left frozen.
                form.Freeze(false);
            }
            
        }

        /// <summary>
        /// Same steps as the output method, but it reads the OBInptGrd grid, writes Input lines and
        /// rebuilds the OBSelIN table with direction "I".
        /// </summary>
        private void AddItemToSelectedItemsIN(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid gridControl = (Grid)form.Items.Item("OBInptGrd").Specific;
                UserDataSource RoutingOperationUDS = form.DataSources.UserDataSources.Item("RtgOprDS");
                if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("OBRtgUDS").Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (string.IsNullOrEmpty(RoutingOperationUDS.Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (gridControl.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                var bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                bom.LoadFromForm(form);
                // The same "routing;operation number" format as in the output method, e.g.
                // "RTG1;20" gives "RTG1" and 20.
                var val = RoutingOperationUDS.Value.Split(';');
                string RtgCode = val[0];
                int RtgOprCode = Convert.ToInt32(val[1].Trim());
                // Fills an empty last line first, or adds one when the last line already holds
                // data.
                bom.RoutingsOperationInputOutput.SetCurrentLine(bom.RoutingsOperationInputOutput.Count - 1);
                if (bom.RoutingsOperationInputOutput.IsRowFilled())
                {
                    bom.RoutingsOperationInputOutput.Add();
                }
                DataTable source = gridControl.DataTable;
                for (int i = 0; i < gridControl.Rows.SelectedRows.Count; i++)
                {
                    // Selection order decides the order in which the new input lines are added.
                    int row = gridControl.GetDataTableRowIndex(gridControl.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));
                    string item = source.GetValue("U_ItemCode", row);
                    int BaseLine = source.GetValue("U_BaseLine", row);
                    string ItemType = source.GetValue("ItemType", row);
                    ManufacturingComponentType I = ManufacturingComponentType.Item;

                    switch (ItemType)
                    {
                        case "CP":
                            I = ManufacturingComponentType.CoProduct;
                            break;
                        case "SC":
                            I = ManufacturingComponentType.Scrap;
                            break;
                        case "PH":
                            I = ManufacturingComponentType.Phantom;
                            break;
                        case "IT":
                            I = ManufacturingComponentType.Item;
                            break;
                        default:
                            break;
                    }
                    
                    
                    bom.RoutingsOperationInputOutput.U_RtgCode = RtgCode;
                    // Looks up the operation code from the routing operation that matches both the
                    // routing code and the routing operation number.
                    bom.RoutingsOperationInputOutput.U_OprCode = bom.RoutingOperations.FirstOrDefault(p => p.U_RtgCode == RtgCode && p.U_RtgOprCode == RtgOprCode).U_OprCode;
                    bom.RoutingsOperationInputOutput.U_RtgOprCode = RtgOprCode;
                    bom.RoutingsOperationInputOutput.U_ItemCode = item;
                    bom.RoutingsOperationInputOutput.U_Direction = ItemDirection.Input;
                    bom.RoutingsOperationInputOutput.U_BaseLine = BaseLine;
                    bom.RoutingsOperationInputOutput.U_ItemType = I;
                    // Each selected row gets its own line; Add leaves a fresh line for the next
                    // row.
                    bom.RoutingsOperationInputOutput.Add();
                }

                var I_Bom = (bom as IUIBillOfMaterial);
                // The form must be reloaded before @DORBEFEN_BOM14 is copied, so that the copy
                // includes the lines just added.
                I_Bom.LoadToFormWithourRefreshingComboBoxes(form);
                // OBSelIN lists the inputs of the chosen routing operation.
                DataTable selectedIn = form.DataSources.DataTables.Item("OBSelIN");

                Dictionary<string, string> valuesIn = new Dictionary<string, string>();
                valuesIn.Add("U_RtgCode", RtgCode);
                valuesIn.Add("U_RtgOprCode", RtgOprCode.ToString());
                // "I" selects input lines, where the output method uses "O" for the same columns.
                valuesIn.Add("U_Direction", "I");

                DBDataSource DBDS = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");
                // Empties the table so it holds only the newly copied input lines.
                selectedIn.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(selectedIn, DBDS, valuesIn);

                // Fills U_Sequence and ItemName from GetSequence for rows typed CP, SC, PH or IT;
                // rows of any other type keep the values from the copy.
                int rowNo = selectedIn.Rows.Count;
                for (int i = 0; i < rowNo; i++)
                {
                    string item = selectedIn.GetValue("U_ItemCode", i);
                    string ItemType = selectedIn.GetValue("U_ItemType", i);
                    int BaseLine = selectedIn.GetValue("U_BaseLine", i);

                    switch (ItemType)
                    {
                        case "CP":
                            Tuple<int, string> seq = GetSequence(bom, BaseLine, item, ItemType);
                            selectedIn.SetValue("U_Sequence", i, seq.Item1.ToString());
                            selectedIn.SetValue("ItemName", i, seq.Item2.ToString());
                            break;
                        case "SC":
                            Tuple<int, string> seq2 = GetSequence(bom, BaseLine, item, ItemType);
                            selectedIn.SetValue("U_Sequence", i, seq2.Item1.ToString());
                            selectedIn.SetValue("ItemName", i, seq2.Item2.ToString());
                            break;
                        case "PH":
                            Tuple<int, string> seq3 = GetSequence(bom, BaseLine, item, ItemType);
                            selectedIn.SetValue("U_Sequence", i, seq3.Item1.ToString());
                            selectedIn.SetValue("ItemName", i, seq3.Item2.ToString());
                            break;
                        case "IT":
                            Tuple<int, string> seq4 = GetSequence(bom, BaseLine, item, ItemType);
                            selectedIn.SetValue("U_Sequence", i, seq4.Item1.ToString());
                            selectedIn.SetValue("ItemName", i, seq4.Item2.ToString());
                            break;
                        default:
                            break;
                    }
                }

                // Moves a form in OK mode to update mode so the added input lines count as unsaved
                // changes.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // Unfreezes on every exit path, including the validation returns at the top.
                form.Freeze(false);
            }
           
        }
        #endregion
    }
}
