/*
 * Reacts after a choose-from-list selection on the sales order form, branching on which list
 * fired. Picks from the list with UID MorChooseFromListUID link the chosen orders to the open
 * document through AssignSalesOrders and report the outcome on the status bar. Picks from list "6"
 * take the first selected row's CardCode, look up a delivery time and write it as HHmm into field
 * "delTimeE". Picks from list "25" recompute the receive time and date on the picked matrix row:
 * its delivery date and time plus a receive lead time. Exceptions stay inside the handler, and
 * every finally block unfreezes the form.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.ProcessForce.API.Queries.Documents.Filters;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.Core.DI.Documents.UDO.Infrastructure;
using CylaLia.Core.UI;
namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            SAPbouiCOM.ChooseFromListEvent data = itemEvent.CFL_Event;
            if (data.ChooseFromListUID == MorChooseFromListUID)
            {
                if (data.SelectedObjects != null)
                {
                    try
                    {
                        // Holds the DocEntry of every selected row, kept in selection order, as
                        // strings.
                        List<string> orders = new List<string>();


                        for (var i = 0; i < data.SelectedObjects.Rows.Count; i++)
                        {
                            orders.Add(data.SelectedObjects.GetValue("DocEntry", i).ToString());
                        }

                        // Header values are read from row 0 of the ORDR data source, the document
                        // currently open on the form.
                        var docEntry = form.DataSources.DBDataSources.Item("ORDR").GetValue("DocEntry", 0).ToString();
                        var docNum = form.DataSources.DBDataSources.Item("ORDR").GetValue("DocNum", 0).ToString();

                        // MatrixRows is indexed by form UID, so each open sales order form passes
                        // its own row data.
                        var result = AssignSalesOrders(orders, docEntry, docNum, form, MatrixRows[FormUID]);

                        if (result)
                            StatusBarTools.DisplayMessage("DORBEFEN_SalesOrderAssigningSucceeded");
                        else
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrderAssigningError");
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including one inside AssignSalesOrders, reaches the user
                        // only as the generic assigning error message.
                        var m = ex.Message;
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrderAssigningError");
                    }
                }
            }
            else if (data.ChooseFromListUID == "6")//get deliveryTime
            {
                try
                {
                    if (itemEvent.CFL_Event.SelectedObjects != null)
                    {
                        SAPbouiCOM.Item deliveryDateItem = form.Items.Item("40");
                        SAPbouiCOM.ComboBox deliveryDateCBO = deliveryDateItem.Specific as SAPbouiCOM.ComboBox;

                        var cardCode = "";
                        // With no selected rows, cardCode stays empty and the lookup below still
                        // runs with it.
                        if (data.SelectedObjects.Rows.Count > 0)
                        {
                            cardCode = data.SelectedObjects.GetValue("CardCode", 0).ToString();
                        }


                        var DeliveryTime = API.Queries.Query.SchedulingQueries.GetValueOfDeliveryTime("", cardCode);

                        // MinValue and MaxValue are both treated as "no delivery time found", so
                        // the field is left unchanged.
                        if (DeliveryTime != DateTime.MinValue && DeliveryTime != DateTime.MaxValue)
                        {
                            ((SAPbouiCOM.EditText)form.Items.Item("delTimeE").Specific).Value = DeliveryTime.ToString("HHmm");
                            form.Freeze(true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var m = ex.Message;
                }
                finally
                {
                    // Unfreezing in finally releases the form whether or not the lookup found a
                    // value or threw.
                    form.Freeze(false);
                }
            }
            // This is a separate if rather than an else branch, but a UID cannot match both "6"
            // and "25", so at most one branch runs.
            if (data.ChooseFromListUID == "25" && itemEvent.CFL_Event.SelectedObjects != null)
            {
                var matrixItem = form.Items.Item("38");
                var matrix = (matrixItem.Specific as Matrix);
                try
                {
                    form.Freeze(true);
                    // The guard flag is raised before the cell writes and cleared in finally, so
                    // it is released even if parsing or the query throws.
                    this.SetGuardDeliveryAndReceiveDateTime(true);
                    var row = itemEvent.Row;
                    var itemCode = matrix.GetCellSpecific("25", row).Value;
                    var DeliveryTimeVal = matrix.GetCellSpecific("U_DelTime", row).Value;
                    var DeliveryDateVal = matrix.GetCellSpecific("18", row).Value;
                    // Interpolation turns a null cell value into an empty string, so null and
                    // empty both skip the recalculation.
                    if (string.IsNullOrEmpty($"{DeliveryTimeVal}") == false && string.IsNullOrEmpty($"{DeliveryDateVal}") == false)
                    {
                        // Left-padding and keeping the last four characters turns a value such as
                        // 930 into 0000930 and then 0930, giving the HHmm part ParseExact needs.
                        var DeliveryTime = $"0000{DeliveryTimeVal}";
                        // A stored time of -1 is mapped to midnight.
                        if (DeliveryTimeVal.ToString() == "-1")
                        {
                            DeliveryTime = "0000";
                        }
                        DeliveryTime = DeliveryTime.Substring(DeliveryTime.Length - 4);
                        var deliveryDateTime = DateTime.ParseExact(DeliveryDateVal.ToString() + DeliveryTime,
                                                          "yyyyMMddHHmm",
                                                          CultureInfo.InvariantCulture);

                        // The lead time is looked up for the current base location and branch, the
                        // row's itemCode, and the parsed delivery moment.
                        var ReceiveLeadTime = API.Queries.Query.SchedulingQueries.GetValueOfReceiveLeadTime(SBOQueries.CompanyQueries.GetCurrentBaseLocation(), SBOQueries.CompanyQueries.GetCurrentBranch(), "".ToString(), $"{itemCode}", true, deliveryDateTime);

                        // Adding the lead time can move the moment into a later day, which is why
                        // both date and time are written back.
                        deliveryDateTime += ReceiveLeadTime;

                        matrix.SetCellWithoutValidation(row, "U_RecTime", deliveryDateTime.ToString("HHmm"));
                        matrix.SetCellWithoutValidation(row, "U_RecDate", deliveryDateTime.ToString("yyyyMMdd"));
                    }


                }
                catch (Exception ex)
                {
                    var m = ex.Message;
                }
                finally
                {
                    // Releases the COM wrappers for the matrix item and matrix, then clears the
                    // guard and unfreezes the form.
                    Memory.ReleaseComObject(matrixItem, matrix);
                    this.SetGuardDeliveryAndReceiveDateTime(false);
                    form.Freeze(false);
                }

            }
        }


    }
}
