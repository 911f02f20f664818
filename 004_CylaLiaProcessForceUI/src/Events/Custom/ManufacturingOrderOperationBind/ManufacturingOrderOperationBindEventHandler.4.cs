/*
 * Writes values picked in choose-from-list dialogs into the routing operation input/output
 * property records of the manufacturing order kept for the form, then rebuilds the property grid's
 * data table from those records. Each handled case reads the key columns of the clicked row, calls
 * SetValuesToProperties, updates one matching record per selected object, clears and refills the
 * table, and fills its name columns through the two lookup callbacks. The form is frozen during
 * the work and unfrozen in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    [ExtremeLogging]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a choose-from-list closes and dispatches on the list's UID; lists other than
        /// the two handled here fall to the empty default.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            // A null selection leaves the order and the grid untouched.
            if (cfl_event.SelectedObjects != null)
            {
                switch (cfl_event.ChooseFromListUID)
                {
                    case "MOR_OPR_BND_PRP_WRD_CODE_CFL":
                        try
                        {
                            form.Freeze(true);
                            var udo = (IManufacturingOrder)FormDataHolder.GetResource(FormUID, "udo");
                            // The event row is a grid row, so it is mapped to the data table row
                            // before any values are read.
                            int row = (form.Items.Item("OBPprpGrp").Specific as Grid).GetDataTableRowIndex(cfl_event.Row);
                            var dataTable = form.DataSources.DataTables.Item("OBPprpDT");

                            // The row's keys are read before the table is cleared below, since the
                            // rebuild needs them.
                            int rtgoprcode = dataTable.GetValue("U_RtgOprCode", row);
                            int iooprcode = dataTable.GetValue("U_IOOprCode", row);
                            string prpcode = dataTable.GetValue("U_PrpCode", row);

                            // Runs while the table still holds its rows, before they are cleared
                            // after the loop.
                            SetValuesToProperties(dataTable, FormUID);
                            for (int i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                            {
                                // The first selection targets the record holding the row's own
                                // property code, and every later one targets a record with an
                                // empty code. Example: with prpcode "A" and three selected words,
                                // i = 0 matches code "A" and i = 1 and 2 match empty codes.
                                var customProperty = i == 0 ? prpcode : string.Empty;
                                var db = udo.RoutingOperationInputOutputProperties.Where(p => p.U_RtgOprCode == rtgoprcode && p.U_IOOprCode == iooprcode && p.U_PrpCode == customProperty);
                                // First throws when no record matches; that exception is not a
                                // UDOException, so the catch below does not handle it.
                                var prp = db.First();

                                prp.U_WordCode = cfl_event.SelectedObjects.GetValue("U_WordCode", i);
                                db.Count();
                            }

                            dataTable.Rows.Clear();
                            // The table is refilled from the order for the same operation pair,
                            // with the codes passed as strings.
                            SetValuesToDataTable(dataTable, FormUID, iooprcode.ToString(), rtgoprcode.ToString());

                            // Fills the PrpName and WordName display columns by passing each row's
                            // code to the lookup callbacks.
                            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dataTable, "U_PrpCode", "PrpName", GetPropertyName);
                            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dataTable, "U_WordCode", "WordName", GetWordName);
                        }
                        catch (CylaLia.ProcessForce.API.Core.UDOException ex)
                        {
                            // Only a UDOException is shown, as a short error on the status bar.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    // Runs the same steps as the word list, but writes the selected property code.
                    case "IOPrpCflC":
                        try
                        {
                            form.Freeze(true);
                            var udo = (IManufacturingOrder)FormDataHolder.GetResource(FormUID, "udo");
                            int row = (form.Items.Item("OBPprpGrp").Specific as Grid).GetDataTableRowIndex(cfl_event.Row);
                            var dataTable = form.DataSources.DataTables.Item("OBPprpDT");

                            int rtgoprcode = dataTable.GetValue("U_RtgOprCode", row);
                            int iooprcode = dataTable.GetValue("U_IOOprCode", row);
                            string prpcode = dataTable.GetValue("U_PrpCode", row);

                            SetValuesToProperties(dataTable, FormUID);
                            for (int i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                            {
                                var customProperty = i == 0 ? prpcode : string.Empty;
                                var db = udo.RoutingOperationInputOutputProperties.Where(p => p.U_RtgOprCode == rtgoprcode && p.U_IOOprCode == iooprcode && p.U_PrpCode == customProperty);
                                var prp = db.First();

                                // When i = 0 this overwrites the row's own code, so a later
                                // iteration never matches that record again.
                                prp.U_PrpCode = cfl_event.SelectedObjects.GetValue("U_PrpCode", i);
                                db.Count();
                            }

                            dataTable.Rows.Clear();
                            SetValuesToDataTable(dataTable, FormUID, iooprcode.ToString(), rtgoprcode.ToString());

                            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dataTable, "U_PrpCode", "PrpName", GetPropertyName);
                            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dataTable, "U_WordCode", "WordName", GetWordName);
                        }
                        catch (CylaLia.ProcessForce.API.Core.UDOException ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;

                    default:

                        break;
                }
            }
        }

        /// <summary>
        /// Lookup callback for the PrpName column; it passes an empty first argument to the
        /// technology utility.
        /// </summary>
        private string GetPropertyName(string prpcode)
        {
            return ItemUtils.Technology.GetIOPropertyName("", prpcode);
        }

        private string GetWordName(string wordcode)
        {
            // Lookup callback for the WordName column; like the one above, it passes an empty
            // first argument.
            return ItemUtils.Technology.GetWordName("", wordcode);
        }
    }
}
