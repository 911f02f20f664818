/*
 * Handles the after-event of two choose-from-list dialogs on a grid of routing-operation
 * input/output properties, which belongs to a manufacturing order kept per form under the key
 * "udo". Both cases follow one path: they read the clicked grid row's operation and property
 * codes, pass the data table to SetValuesToProperties, and write each chosen value onto a matching
 * property row of the order. They then clear the grid's data table, rebuild it from the order
 * through SetValuesToDataTable, and fill the name columns for property and word codes. The form
 * stays frozen throughout, and a UDOException is shown on the status bar.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ApplicationEvents;
using CylaLia.Core.UI.Attributes;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var CurrentForm = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            // When the dialog returns no selection there is nothing to write, so the form and the
            // order are left as they are.
            if (cfl.SelectedObjects == null)
                return;

            switch (cfl.ChooseFromListUID)
            {
                case "MOR_OPR_BND_PRP_WRD_CODE_CFL":
                    try
                    {
                        // The finally block at the end of this case unfreezes the form even when
                        // an exception is thrown.
                        CurrentForm.Freeze(true);
                        // The object stored for this form is dynamic, so its conversion to
                        // IManufacturingOrder is checked only at runtime.
                        dynamic manufacturingOrderOperation = FormDataHolder.GetResource(FormUID, "udo");
                        IManufacturingOrder manufacturingOrder = manufacturingOrderOperation;

                        // The grid row number is mapped to its data table row, because the two can
                        // differ, for example when the grid is sorted.
                        var index = ((SAPbouiCOM.Grid)CurrentForm.Items.Item("OBPprpGrp").Specific).GetDataTableRowIndex(itemEvent.CFL_Event.Row);
                        var dt = CurrentForm.DataSources.DataTables.Item("OBPprpDT");
                        int rtgoprcode = dt.GetValue("U_RtgOprCode", index);
                        int iooprcode = dt.GetValue("U_IOOprCode", index);
                        string prpcode = dt.GetValue("U_PrpCode", index);
                        dt.GetValue("U_OprCode", index);

                        // This runs before the table rows are cleared further down, which discards
                        // whatever the grid held.
                        SetValuesToProperties(dt, FormUID);

                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            // For example, with grid code "P1" and three selections, i = 0 targets
                            // the property row coded "P1", while i = 1 and i = 2 both target a row
                            // whose property code is empty.
                            string comp = i == 0 ? prpcode : string.Empty;
                            IEnumerable<IManufacturingOrderRoutingOperationInputOutputProperties> prps = manufacturingOrder.RoutingOperationInputOutputProperties.Where(p => p.U_RtgOprCode == rtgoprcode && p.U_IOOprCode == iooprcode && p.U_PrpCode == comp);

                            // Where has deferred execution, so First and the Count below each
                            // filter the order's current collection again.
                            IManufacturingOrderRoutingOperationInputOutputProperties prop = prps.First();
                            // Each selected object's value goes to its own matched row.
                            prop.U_WordCode = cfl.SelectedObjects.GetValue("U_WordCode", i);
                            int index1 = prps.Count();

                        }

                        // Keys are routing code, routing operation code and input/output operation
                        // code, with the numeric codes stored as strings.
                        var where = new Dictionary<string, string>();


                        where.Add("U_RtgCode", manufacturingOrder.U_RtgCode);
                        where.Add("U_RtgOprCode", rtgoprcode.ToString());
                        where.Add("U_IOOprCode", iooprcode.ToString());

                        // Clearing is needed because SetValuesToDataTable starts writing at row 0.
                        dt.Rows.Clear();
                        SetValuesToDataTable(dt, FormUID, iooprcode.ToString(), rtgoprcode.ToString());
                        // Each of these fills a display column from a code column, using the given
                        // lookup method for each row.
                        DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dt, "U_PrpCode", "PrpName", GetPropertyName);
                        DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dt, "U_WordCode", "WordName", GetWordName);
                    }
                    catch (CylaLia.ProcessForce.API.Core.UDOException ex)
                    {
                        // Only UDOException is caught here; any other exception still propagates.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                    }
                    finally
                    {
                        CurrentForm.Freeze(false);
                    }
                    break;
                // Same flow as the word-code case, but it sets the property code and adds an empty
                // property row to the order when no row matches.
                case "IOPrpCflC":
                    try
                    {
                        CurrentForm.Freeze(true);
                        dynamic manufacturingOrderOperation = FormDataHolder.GetResource(FormUID, "udo");
                        IManufacturingOrder manufacturingOrder = manufacturingOrderOperation;
                        var index = ((SAPbouiCOM.Grid)CurrentForm.Items.Item("OBPprpGrp").Specific).GetDataTableRowIndex(itemEvent.CFL_Event.Row);
                        var dt = CurrentForm.DataSources.DataTables.Item("OBPprpDT");
                        int rtgoprcode = dt.GetValue("U_RtgOprCode", index);
                        int iooprcode = dt.GetValue("U_IOOprCode", index);
                        string prpcode = dt.GetValue("U_PrpCode", index);
                        dt.GetValue("U_OprCode", index);

                        SetValuesToProperties(dt, FormUID);

                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            string comp = i == 0 ? prpcode : string.Empty;
                            IEnumerable<IManufacturingOrderRoutingOperationInputOutputProperties> prps = manufacturingOrder.RoutingOperationInputOutputProperties.Where(p => p.U_RtgOprCode == rtgoprcode && p.U_IOOprCode == iooprcode && p.U_PrpCode == comp);
                            // Because prps is lazy, First below filters again over the collection
                            // after the empty row has been added.
                            if (!prps.Any())
                                (manufacturingOrder as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).AddEmptyRowToIOProperties();
                            IManufacturingOrderRoutingOperationInputOutputProperties prop = prps.First();
                            // Each selected object's value goes to its own matched row.
                            prop.U_PrpCode = cfl.SelectedObjects.GetValue("U_PrpCode", i);
                            int index1 = prps.Count();
                        }
                        var where = new Dictionary<string, string>();


                        where.Add("U_RtgCode", manufacturingOrder.U_RtgCode);
                        where.Add("U_RtgOprCode", rtgoprcode.ToString());
                        where.Add("U_IOOprCode", iooprcode.ToString());

                        dt.Rows.Clear();
                        SetValuesToDataTable(dt, FormUID, iooprcode.ToString(), rtgoprcode.ToString());
                        DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dt, "U_PrpCode", "PrpName", GetPropertyName);
                        DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dt, "U_WordCode", "WordName", GetWordName);
                    }
                    catch (CylaLia.ProcessForce.API.Core.UDOException ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                    }
                    finally
                    {
                        CurrentForm.Freeze(false);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Passed as the lookup callback that fills the PrpName column from U_PrpCode.
        /// </summary>
        private string GetPropertyName(string prpcode)
        {
            return ItemUtils.Technology.GetIOPropertyName("", prpcode);
        }

        /// <summary>
        /// Passed as the lookup callback that fills the WordName column from U_WordCode.
        /// </summary>
        private string GetWordName(string wordcode)
        {
            return ItemUtils.Technology.GetWordName("", wordcode);
        }


        /// <summary>
        /// Callers pass the input/output operation code as IO and the routing operation code as
        /// ioopr, matching the filter below, and they clear dt first.
        /// </summary>
        private void SetValuesToDataTable(DataTable dt, string FormUID, string IO, string ioopr) // IO - InputOutput, ioopr - Routing Operation Code
        {
            var mo = FormDataHolder.GetResource(FormUID, "udo") as IManufacturingOrder;
            (mo as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).AddEmptyRowToIOProperties();
            // Both codes are compared as strings, so IO and ioopr must be passed in the same form
            // that ToString gives.
            var props = mo.RoutingOperationInputOutputProperties.Where(p => p.U_IOOprCode.ToString() == IO && p.U_RtgOprCode.ToString() == ioopr);
            // i counts rows added by this loop, so each SetValue writes to the row that was just
            // appended.
            int i = 0;
            foreach (var prop in props)
            {
                dt.Rows.Add();
                dt.SetValue("U_RtgCode", i, prop.U_RtgCode);
                dt.SetValue("U_OprCode", i, prop.U_OprCode);
                dt.SetValue("U_RtgOprCode", i, prop.U_RtgOprCode);
                dt.SetValue("U_IOOprCode", i, prop.U_IOOprCode);
                dt.SetValue("U_PrpCode", i, prop.U_PrpCode);
                dt.SetValue("U_LineNum", i, prop.U_LineNum);
                // The condition type is stored through GetConditionType and not as the raw
                // property value.
                dt.SetValue("U_PrpConType", i, GetConditionType(prop.U_PrpConType));
                dt.SetValue("U_PrpConValue", i, prop.U_PrpConValue);
                dt.SetValue("U_PrpConValueTo", i, prop.U_PrpConValueTo);
                dt.SetValue("U_UnitOfMeasure", i, prop.U_UnitOfMeasure);
                dt.SetValue("U_WordCode", i, prop.U_WordCode);
                dt.SetValue("U_Remarks", i, prop.U_Remarks);
                i++;
            }
        }
    }
}
