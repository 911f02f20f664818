/*
 * Fills the grid behind the tab item "asgMorTab" with manufacturing orders when that tab is
 * pressed. The handler reads a document number from edit text "8" and a selected value from combo
 * box "88" and resolves them to a document entry. It then writes one row per assigned order into
 * data table "asgMorDt", or empties the table if there are none. The shared _restoreOkMode flag
 * holds whether the form was in OK mode, so the form can be put back in that mode after the rows
 * are written.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.DbTranslation;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        public SalesOrderEventHandler()
        {
            _rowNumber = -1;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanels runs for every pressed item, before the check for the tab.
            SwitchPanels(ref itemEvent);

            var form = itemEvent.CurrentForm;

            // This is recomputed on every press, so it replaces any value set earlier in
            // OnClickBefore.
            _restoreOkMode = form.Mode == BoFormMode.fm_OK_MODE;

            if (itemEvent.ItemUID == "asgMorTab")
            {
                try
                {
                    form.Freeze(true);

                    // Convert.ToInt32 throws on non-numeric text; the catch below shows the error
                    // and leaves the table untouched.
                    int soNo = Convert.ToInt32((form.Items.Item("8").Specific as EditText).Value);

                    int soInvoice = Convert.ToInt32((form.Items.Item("88").Specific as ComboBox).Selected.Value);

                    int salesOrderDocEntry = GetSalesOrderDocEntry(soNo, soInvoice);

                    var myDgrid = form.Items.Item("asgMorMtx").Specific;

                    DataTable matrixDataTable = form.DataSources.DataTables.Item("asgMorDt");

                    // A result of -1 is handled as no matching document, and the grid is emptied.
                    if (salesOrderDocEntry != -1)
                    {
                        var manufacturingOrders = GetAssignedManufacturingOrders(salesOrderDocEntry);
                        if (manufacturingOrders.Count > 0)
                        {
                            matrixDataTable.Rows.Clear();
                            // Rows.Add(count) adds all rows at once as empty rows 0 to count-1,
                            // which the loop then fills.
                            matrixDataTable.Rows.Add(manufacturingOrders.Count);

                            for (int i = 0; i < manufacturingOrders.Count; i++)
                            {
                                // The row number shown is 1-based, so index 0 displays as 1.
                                matrixDataTable.SetValue("rowNoCol", i, i + 1);
                                matrixDataTable.SetValue("morDcECol", i, manufacturingOrders[i].DocEntry);
                                matrixDataTable.SetValue("morDcNCol", i, manufacturingOrders[i].DocNum);
                                matrixDataTable.SetValue("sOrLnNCol", i, manufacturingOrders[i].LineNo);
                                // The line number is shown 1-based: a stored 0 displays as 1.
                                matrixDataTable.SetValue("sOrLnCol", i, manufacturingOrders[i].SalesOrderLineNumber + 1);
                                matrixDataTable.SetValue("morItCCol", i, manufacturingOrders[i].ItemCode);
                                matrixDataTable.SetValue("morItDCol", i, manufacturingOrders[i].ItemName);
                                matrixDataTable.SetValue("morStatCol", i, MORStatusTrans.GetTranslatedStatus(manufacturingOrders[i].MORStatus));
                                matrixDataTable.SetValue("morPQtyCol", i, manufacturingOrders[i].MORPlannedQuantity);
                                matrixDataTable.SetValue("morReqDCol", i, manufacturingOrders[i].MORRequiredDate);
                                matrixDataTable.SetValue("morFMRPCol", i, manufacturingOrders[i].IsViaMRP);
                            }

                            // OK mode is restored only on this branch, where rows were written,
                            // and the flag is cleared so it is not applied twice.
                            if (_restoreOkMode)
                            {
                                form.Mode = BoFormMode.fm_OK_MODE;
                                _restoreOkMode = false;
                            }
                        }
                        else
                        {
                            matrixDataTable.Rows.Clear();
                        }
                    }
                    else
                    {
                        matrixDataTable.Rows.Clear();
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Runs even after an error, so the form is never left frozen, and the form's
                    // COM reference is released.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Records that the tab was clicked while the form was in OK mode.
            if (itemEvent.ItemUID == "asgMorTab" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                _restoreOkMode = true;
            }
        }
    }
}
