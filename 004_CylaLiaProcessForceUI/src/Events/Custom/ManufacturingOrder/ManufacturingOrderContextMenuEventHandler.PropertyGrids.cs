/*
 * Handles three context-menu actions on a manufacturing order form that manage its property grids,
 * plus a name-lookup helper. Each handler freezes the form, takes the clicked row index from the
 * menu UID, loads a fresh order document from the form, and unfreezes in a finally block. The
 * resource-properties handler first writes the grid rows back to @DORBEFEN_MOR17. It then refills
 * the operation and resource combos from the document and reloads the grid for the clicked
 * resource. The add and delete handlers save all data tables, change one routing operation
 * property line, write the document back with LoadToForm, and rebuild OperPrpDT from
 * @DORBEFEN_MOR13.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.CoreBaseClasses;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using Microsoft.CSharp.RuntimeBinder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Shows the resource properties of the OprRscGrdDT row named by the menu UID and switches
        /// to tab RtTab3.
        /// </summary>
        private void ProperiesForResourceOpen(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form oForm = menuEvent.CurrentForm;
            try
            {
                oForm.Freeze(true);
                SAPbouiCOM.DataTable resourceProps = oForm.DataSources.DataTables.Item("ResPropDT");

                SAPbouiCOM.UserDataSource operRPUD = oForm.DataSources.UserDataSources.Item("OprRsPrpDS");
                SAPbouiCOM.UserDataSource rscRPUD = oForm.DataSources.UserDataSources.Item("RscRsPrpDS");
                SAPbouiCOM.ComboBox operationsCombo = oForm.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox;
                SAPbouiCOM.ComboBox resourcesCombo = oForm.Items.Item("rscRPCbx").Specific as SAPbouiCOM.ComboBox;
                SAPbouiCOM.DBDataSource resourcePropDBDataSource =
                    oForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR17");
                IManufacturingOrder mo = null;

                // The menu UID ends in "_MOResProp" and the part before it is the grid row, so
                // "3_MOResProp" gives row 3. Convert.ToInt32 throws if that part is not a number.
                int currentRow = Convert.ToInt32(menuEvent.MenuUID.Replace("_MOResProp", ""));
                SAPbouiCOM.DataTable mornrdt = oForm.DataSources.DataTables.Item("OprRscGrdDT");
                string _rtgCode = mornrdt.GetValue("U_RtgCode", currentRow);
                Int32 _rtgOprCode = mornrdt.GetValue("U_RtgOprCode", currentRow);
                Int32 _RtgOprRscCode = mornrdt.GetValue("U_RtgOprRscCode", currentRow);


                // Rows still in ResPropDT belong to the resource shown earlier. They are written
                // back to @DORBEFEN_MOR17 before the table is cleared so those edits survive the
                // switch. The table is then refilled for the selected resource further down.
                if (resourceProps.Rows.Count > 0)
                {
                    List<string> columns = new List<string>()
                    {
                        "U_PrpCode",
                        "U_RtgCode",
                        "U_OprCode",
                        "U_RtgOprCode",
                        "U_RtOpRscCode"
                    };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resourceProps, resourcePropDBDataSource, columns, "");
                    resourceProps.Rows.Clear();
                }
                // The operation choices are rebuilt from the document loaded below, so the old
                // entries are removed first.
                UITools.ClearComboBox(operationsCombo, "0", "");

                // The document is filled from the form's current data sources rather than the
                // database, so the combos include edits not yet saved.
                mo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(oForm);

                // Only routing operations with a non-empty operation code become choices. The
                // value is the routing operation code as text and the description is the operation
                // name looked up from the operation code.
                foreach (var r in mo.RoutingOperations.Where(p => !string.IsNullOrEmpty(p.U_OprCode)).Select(p => new { Code = p.U_RtgOprCode.ToString(), Name = ItemUtils.Technology.GetOperationName(string.Empty, p.U_OprCode) }))
                {
                    operationsCombo.ValidValues.Add(r.Code, r.Name);
                }


                // Selecting the clicked row's operation goes through the combo's bound user data
                // source, not through the combo itself.
                operRPUD.Value = _rtgOprCode.ToString();

                string _rtrOpCode = "";
                UITools.ClearComboBox(resourcesCombo, "0", "");
                // The resource selection is reset while its list is rebuilt, so it is never left
                // pointing at a resource of the previous operation.
                rscRPUD.Value = "0";
                // Read back from the data source just set, so this is the clicked operation's code
                // as text; for example routing operation 20 gives "20".
                _rtrOpCode = operRPUD.Value.Trim();


                // Lists only resources with a non-empty resource code whose routing operation code
                // equals the selected one. The value is the routing resource code and the
                // description is the resource code.
                for (int i = 0; i < mo.RoutingOperationResources.Count; i++)
                {
                    mo.RoutingOperationResources.SetCurrentLine(i);
                    if (!string.IsNullOrEmpty(mo.RoutingOperationResources.U_RscCode))
                    {
                        if (mo.RoutingOperationResources.U_RtgOprCode.ToString() == _rtrOpCode)
                        {
                            resourcesCombo.ValidValues.Add(mo.RoutingOperationResources.U_RtgOprRscCode.ToString(),
                                mo.RoutingOperationResources.U_RscCode.ToString());
                        }
                    }
                }

                // Set only after the list is rebuilt, so the clicked resource can be selected from
                // the new entries.
                rscRPUD.Value = _RtgOprRscCode.ToString();

                var values = new Dictionary<string, string>();
                values.Add("U_RtgCode", _rtgCode);
                values.Add("U_RtgOprCode", _rtgOprCode.ToString());
                values.Add("U_RtOpRscCode", _RtgOprRscCode.ToString());
                // Refills ResPropDT with the @DORBEFEN_MOR17 rows that match the clicked row's
                // routing code, routing operation code and routing resource code.
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(resourceProps, resourcePropDBDataSource, values);
                // Clicking the tab brings the refreshed properties grid into view.
                oForm.Items.Item("RtTab3").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, and the finally block still runs.
                throw;
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when any step above
                // throws.
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Inserts a property line for the operation of the clicked OperPrpDT row, then rebuilds
        /// that grid. The row index comes from the part of the menu UID before "_MOOperPrpAdd".
        /// </summary>
        private void AddRowOnOperationPropertiesGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form oForm = menuEvent.CurrentForm;
            try
            {
                oForm.Freeze(true);

                // Runs before LoadFromForm, so the document is loaded only after the grid tables
                // have been saved.
                ManufacturingOrderEventHandler.SaveAllDataTables(oForm, false);

                int currentRow = Int32.Parse(menuEvent.MenuUID.Replace("_MOOperPrpAdd", ""));
                IManufacturingOrder mo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(oForm);

                SAPbouiCOM.DataTable dataTable = oForm.DataSources.DataTables.Item("OperPrpDT");
                // The key values are read before the table is cleared, because clearing removes
                // the clicked row.
                string _rtgCode = dataTable.GetValue("U_RtgCode", currentRow);
                int _rtgOprCode = dataTable.GetValue("U_RtgOprCode", currentRow);
                string _PrpCode = dataTable.GetValue("U_PrpCode", currentRow);
                string _OprCode = dataTable.GetValue("U_OprCode", currentRow);
                
                // The table is emptied because it is rebuilt from @DORBEFEN_MOR13 after LoadToForm,
                // filtered to the same operation.
                dataTable.Rows.Clear();
                // Looks for the first line matching all four keys of the clicked row. If none
                // matches, nothing is inserted and the grid is only rebuilt.
                for (int i = 0; i < mo.RoutingOperationProperties.Count; i++)
                {
                    mo.RoutingOperationProperties.SetCurrentLine(i);

                    if (mo.RoutingOperationProperties.U_RtgCode == _rtgCode &&
                        mo.RoutingOperationProperties.U_RtgOprCode == _rtgOprCode &&
                        mo.RoutingOperationProperties.U_PrpCode == _PrpCode &&
                        mo.RoutingOperationProperties.U_OprCode == _OprCode)
                    {
                        // The new line receives the routing code, routing operation code and
                        // operation code but no property code. The break stops the scan so only
                        // one line is added.
                        mo.RoutingOperationProperties.AddRowAtPos(i);
                        mo.RoutingOperationProperties.U_RtgCode = _rtgCode;
                        mo.RoutingOperationProperties.U_RtgOprCode = _rtgOprCode;
                        mo.RoutingOperationProperties.U_OprCode = _OprCode;
                        break;
                    }
                }

                ((UIUDOBean)mo).LoadToForm(oForm);

                // Rebuilds the grid with the @DORBEFEN_MOR13 rows of the same routing, operation
                // and routing operation, which now include the inserted line.
                SAPbouiCOM.DBDataSource operationProparetiesDBDataSource = oForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR13");
                var filterDictionary = new Dictionary<string, string>();
                filterDictionary.Add("U_RtgCode", _rtgCode);
                filterDictionary.Add("U_OprCode", _OprCode);
                filterDictionary.Add("U_RtgOprCode", _rtgOprCode.ToString());
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dataTable, operationProparetiesDBDataSource,
                    filterDictionary);
                // Fills the PrpName column for each row from its U_PrpCode, using
                // GetOperationPropertyName.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dataTable, "U_PrpCode", "PrpName", GetOperationPropertyName);
            }
            finally
            {
                oForm.Freeze(false);
            }

        }

        /// <summary>
        /// Returns the display name for an operation property code. It is passed as a delegate so
        /// the grid fill can resolve names row by row.
        /// </summary>
        private string GetOperationPropertyName(string prp)
        {
            return ItemUtils.Technology.GetOperationPropertyName(string.Empty, prp);
        }

        /// <summary>
        /// Removes the first routing operation property line that matches the clicked OperPrpDT
        /// row, then rebuilds the grid. The row index comes from the part of the menu UID before
        /// "_MOOperPrpDel".
        /// </summary>
        private void DelRowOnOperationPropertiesGrid(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form oForm = menuEvent.CurrentForm;
            try
            {
                oForm.Freeze(true);

                ManufacturingOrderEventHandler.SaveAllDataTables(oForm, false);

                int currentRow = Int32.Parse(menuEvent.MenuUID.Replace("_MOOperPrpDel", ""));
                IManufacturingOrder mo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)mo).LoadFromForm(oForm);
                SAPbouiCOM.DataTable dataTable = oForm.DataSources.DataTables.Item("OperPrpDT");

                string _rtgCode = dataTable.GetValue("U_RtgCode", currentRow);
                int _rtgOprCode = dataTable.GetValue("U_RtgOprCode", currentRow);
                string _PrpCode = dataTable.GetValue("U_PrpCode", currentRow);
                string _OprCode = dataTable.GetValue("U_OprCode", currentRow);
                
                // Cleared for the same reason as in the add handler: the table is rebuilt from
                // @DORBEFEN_MOR13 after LoadToForm.
                dataTable.Rows.Clear();
                for (int i = 0; i < mo.RoutingOperationProperties.Count; i++)
                {
                    mo.RoutingOperationProperties.SetCurrentLine(i);

                    if (mo.RoutingOperationProperties.U_RtgCode == _rtgCode &&
                        mo.RoutingOperationProperties.U_RtgOprCode == _rtgOprCode &&
                        mo.RoutingOperationProperties.U_PrpCode == _PrpCode &&
                        mo.RoutingOperationProperties.U_OprCode == _OprCode)
                    {
                        // Only the first match is deleted. If no line matches, the document is
                        // unchanged and the grid is only rebuilt.
                        mo.RoutingOperationProperties.DelRowAtPos(i);
                        break;
                    }
                }

                ((UIUDOBean)mo).LoadToForm(oForm);

                // The rebuild uses the same three-key filter as the add handler, so the deleted
                // line no longer appears.
                SAPbouiCOM.DBDataSource operationProparetiesDBDataSource = oForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR13");
                var filterDictionary = new Dictionary<string, string>();
                filterDictionary.Add("U_RtgCode", _rtgCode);
                filterDictionary.Add("U_OprCode", _OprCode);
                filterDictionary.Add("U_RtgOprCode", _rtgOprCode.ToString());
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dataTable, operationProparetiesDBDataSource,
                    filterDictionary);
                // Property names are filled again because the rebuilt table holds only the codes.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dataTable, "U_PrpCode", "PrpName", GetOperationPropertyName);
            }
            finally
            {
                oForm.Freeze(false);
            }

        }
    }

}
