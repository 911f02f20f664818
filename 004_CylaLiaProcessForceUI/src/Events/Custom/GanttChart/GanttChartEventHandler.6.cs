/*
 * Writes a Gantt chart's scheduling results back into manufacturing order documents. For each
 * order in the package, it takes the document already held for the form or loads it by key. It
 * then copies the status, priority, freeze flag and planned window, updates the changed or created
 * routing operations, and syncs the resource lines. New rows are added, existing rows are
 * refreshed, and rows the package no longer holds or marks as removed are deleted before the
 * document is updated. A failure on one order is reported with its document number, and the loop
 * moves on to the next order. At the end, the form's held documents are cleared and the progress
 * bar is disposed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DataAccess;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DataProvider;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling.QueueDocument;
using CylaLia.ProcessForce.API.Diagnostic;
using CylaLia.ProcessForce.Database.Exceptions;
using CylaLia.ProcessForce.Gantt.NEW.Data.Exceptions;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.Factories;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.OperationProperties;
using CylaLia.ProcessForce.Gantt.NEW.UI.Tools.Debug;
using CylaLia.ProcessForce.Gantt.NEW.UI.UserActionScripts;
using CylaLia.ProcessForce.Gantt.NEW.UI.UserActionScripts.ScriptActions;
using CylaLia.ProcessForce.UI.Forms.Custom.GanttChart;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using PF = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using ManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.Gantt.NEW.Integration.Slicing.Data;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.ContextMenus;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.Highlights.Commands;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.Highlights;
using CylaLia.ProcessForce.Gantt.NEW.Integration.Slicing;
using System.Windows;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CPF = CylaLia.ProcessForce;
using CylaLia.ProcessForce.API.Scheduling.QuantityDocument;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.OperationProperties.CapacityCalendar;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.OperationProperties.EditorControls;
using CylaLia.ProcessForce.Gantt.NEW.UI.Views.PieChart;
using CylaLia.ProcessForce.Gantt.NEW.UI.Views.PieChart.Objects;
using System.Windows.Controls;
using Layout.Library.Table;
using Newtonsoft.Json;
using CPFBridge = CylaLia.ProcessForce.API.Bridge;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.VirtualAssignment;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.Helpers.DocumentOperatons;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.ConfirmationControls;
using System.Data.SqlClient;
using CylaLia.ProcessForce.Gantt.NEW.UI.Gantt.LargeWindows;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [EnableEvent("DORBEFEN_GanttChart")]
    partial class GanttChartEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// FormUID is the key for the documents held in FormDataHolder, and that entry is cleared
        /// in the finally block whether saving succeeds or not.
        /// </summary>
        void SaveManufacturingOrdersOld(SchedulingDataPackage package, string FormUID)
        {
            // The progress bar's step count is the number of orders plus one.
            ProgressBarManager pbm = new ProgressBarManager(ConnectionHolder.Application, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SavigMorDataGant"), package.ManufacturingOrders.Count + 1);
            string DocEntryStr;
            IManufacturingOrder mo = null;
            try
            {
                foreach (var item in package.ManufacturingOrders)
                {
                    // Maps a created machine row's related tools group to the line number that the
                    // document gave that row, so later rows in the same group can point at it
                    // through U_MachineLineNum. It is rebuilt per order because line numbers
                    // belong to one document.
                    var currentResourceToolsGroup = new Dictionary<string, int>();
                    // Holds the DocNum for the error message; it stays 0 if the failure happens
                    // before the document's number is read.
                    int caption = 0;
                    try
                    {
                        DocEntryStr = item.DocEntry.ToString();
                        // Reuses a document already held for this form, keyed by the trimmed
                        // DocEntry, so the same instance is edited; only when none is held is an
                        // empty document created and loaded by key.
                        mo = (IManufacturingOrder)FormDataHolder.GetResource(FormUID, DocEntryStr.Trim());
                        if (mo == null)
                        {
                            mo = PF.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                            mo.GetByKey(DocEntryStr);
                        }

                        mo.U_Status = item.Status;
                        mo.U_Priority = item.Prority;
                        // The planned window covers all operations, not only the changed ones. For
                        // example, operations 08:00–10:00 and 09:30–12:00 give a start of 08:00,
                        // an end of 12:00 and an absolute time of 4 hours. An order with no
                        // operations makes Min throw, so it is reported and skipped.
                        var minTime = item.OperationsData.Min(x => x.OperationStartTime);
                        // The date and the time fields receive the same DateTime value.
                        mo.U_PlannedStartDate = minTime;
                        mo.U_PlannedStartTime = minTime;
                        var maxTime = item.OperationsData.Max(x => x.OperationEndDate);
                        mo.U_PlannedEndDate = maxTime;
                        mo.U_PlannedEndTime = maxTime;
                        (mo as ManufacturingOrder.ManufacturingOrder).U_AbsManTime = maxTime - minTime;

                        caption = mo.DocNum;
                        mo.U_Freeze = item.Freeze ? YesNoType.Yes : YesNoType.No;
                        // Only operations flagged Changed or Created are written, matched where
                        // U_BaseOpr equals the Gantt OperationID; an operation with no matching
                        // row is passed over.
                        foreach (var opr in item.OperationsData.Where(x => x.Changed || x.Created))
                        {
                            var baseOpr = mo.RoutingOperations.FirstOrDefault(x => x.U_BaseOpr == opr.OperationID) as ManufacturingOrder.ManufacturingOrderRoutingOperations;
                            if (baseOpr != null)
                            {

                                baseOpr.U_OperStartDate = opr.OperationStartTime;
                                baseOpr.U_OperStartTime = opr.OperationStartTime;
                                baseOpr.U_OperEndDate = opr.OperationEndDate;
                                baseOpr.U_OperEndTime = opr.OperationEndDate;
                                baseOpr.U_TotalSeconds = opr.OperationEndDate - opr.OperationStartTime;
                            }
                        }

                        // Sorting by RscType fixes the order in which resource types are handled.
                        // The tools-group map is filled only when a machine row is created, so a
                        // row can only find a group whose machine row came earlier in this order.
                        foreach (var rsc in item.Resources.OrderBy(x => x.RscType))
                        {
                            ManufacturingOrder.ManufacturingOrderRoutingOperationResources mrr = null;
                            // A resource gets a new row when it is flagged Created or when no
                            // existing line carries its LineNum; otherwise it updates that
                            // existing line.
                            if (rsc.Created || !mo.RoutingOperationResources.Any(x => x.U_LineNum == rsc.LineNum))
                            {
                                ((IUDOChildBean)mo.RoutingOperationResources).SetCurrentLine(((IUDOChildBean)mo.RoutingOperationResources).Count - 1);
                                // The cursor moves to the last row, and a new row is added only if
                                // that row already holds data, so an empty trailing row is reused.
                                if (((ChildBeans)mo.RoutingOperationResources).IsRowFilled()) ((IUDOChildBean)mo.RoutingOperationResources).Add();

                                // The child collection acts as a cursor on its current row, so
                                // this cast yields the row that was just positioned or added.
                                mrr = (ManufacturingOrder.ManufacturingOrderRoutingOperationResources)mo.RoutingOperationResources;

                                if (!string.IsNullOrEmpty(rsc.RelatedToolsGroup) && rsc.RscType == ResourceType.Machine)
                                {
                                    // Records this machine row's document line under its tools
                                    // group for the rows of the same group that follow.
                                    currentResourceToolsGroup.Add(rsc.RelatedToolsGroup, mrr.U_LineNum);
                                }

                                mrr.U_OprCode = rsc.OperationCode;
                                mrr.U_RtgOprCode = rsc.OperationID;
                                mrr.U_RscCode = rsc.ResourceCode;
                                // A created resource's own Gantt LineNum becomes the base line; a
                                // resource whose line was missing keeps its BaseRscLineNum.
                                if (rsc.Created) mrr.U_BaseRscLine = rsc.LineNum;
                                else mrr.U_BaseRscLine = rsc.BaseRscLineNum;
                                // The Gantt resource takes the document's line number, so the
                                // cleanup after this loop matches it to this row and does not
                                // delete it.
                                rsc.LineNum = mrr.U_LineNum;
                                mrr.U_Freeze = rsc.Freeze ? YesNoType.Yes : YesNoType.No;
                                mrr.U_StockRate = GEtRateType(rsc.StockRateType);
                                mrr.U_StockTime = rsc.StockValue;
                                mrr.U_RunRate = GEtRateType(rsc.RunRateType);
                                mrr.U_RunTime = rsc.RunValue;
                                mrr.U_SetupRate = GEtRateType(rsc.SetupRateType);
                                mrr.U_SetupTime = rsc.SetupValue;
                                mrr.U_QueueRate = GEtRateType(rsc.QueueRateType);
                                mrr.U_QueueTime = rsc.QueueValue;
                                mrr.U_HasCycles = rsc.HasCycles ? YesNoType.Yes : YesNoType.No;
                                mrr.U_CycleCap = rsc.CycleCapacity;


                                if (!string.IsNullOrEmpty(rsc.MachineCode))
                                {
                                    mrr.U_MachineCode = rsc.MachineCode;
                                    // Rows in a tools group point at the machine line created in
                                    // this save. The group must already be in the map, or the
                                    // indexer throws and the order is reported as failed.
                                    mrr.U_MachineLineNum = string.IsNullOrEmpty(rsc.RelatedToolsGroup) ? rsc.MachineLineNum : currentResourceToolsGroup[rsc.RelatedToolsGroup];
                                }
                                mrr.U_Active = YesNoType.Yes;
                            }
                            else
                            {
                                // The branch condition guarantees that a line with this LineNum
                                // exists, so First finds it.
                                mrr = (ManufacturingOrder.ManufacturingOrderRoutingOperationResources)mo.RoutingOperationResources.First(x => x.U_LineNum == rsc.LineNum);
                                // Historical rows are deactivated rather than removed.
                                if (rsc.HistoricalData) mrr.U_Active = YesNoType.No;
                                mrr.U_Qty = rsc.Quantity;

                                // Rates, times and the freeze flag are copied again only when the
                                // resource code changes; the schedule fields below are written in
                                // every case.
                                if (mrr.U_RscCode != rsc.ResourceCode)
                                {
                                    mrr.U_RscCode = rsc.ResourceCode;
                                    mrr.U_StockRate = GEtRateType(rsc.StockRateType);
                                    mrr.U_StockTime = rsc.StockValue;
                                    mrr.U_RunRate = GEtRateType(rsc.RunRateType);
                                    mrr.U_RunTime = rsc.RunValue;
                                    mrr.U_SetupRate = GEtRateType(rsc.SetupRateType);
                                    mrr.U_Freeze = rsc.Freeze ? YesNoType.Yes : YesNoType.No;
                                    mrr.U_SetupTime = rsc.SetupValue;
                                    mrr.U_QueueRate = GEtRateType(rsc.QueueRateType);
                                    mrr.U_QueueTime = rsc.QueueValue;
                                    mrr.U_HasCycles = rsc.HasCycles ? YesNoType.Yes : YesNoType.No;
                                    mrr.U_CycleCap = rsc.CycleCapacity;
                                }
                                if (mrr.U_MachineCode != rsc.MachineCode)
                                {
                                    // This branch writes the machine code through
                                    // FieldDictionary.SetValueWithoutHandling instead of the
                                    // property used for created rows.
                                    mrr.FieldDictionary.SetValueWithoutHandling("U_MachineCode", rsc.MachineCode);
                                    if (string.IsNullOrEmpty(rsc.RelatedToolsGroup))
                                    {
                                        mrr.U_MachineLineNum = rsc.MachineLineNum;
                                    }
                                    else
                                    {
                                        int machineLineNum;
                                        // Unlike the created branch, a group with no machine row
                                        // created in this save falls back to the Gantt
                                        // MachineLineNum instead of throwing.
                                        mrr.U_MachineLineNum = currentResourceToolsGroup.TryGetValue(rsc.RelatedToolsGroup, out machineLineNum) ? machineLineNum : rsc.MachineLineNum;
                                    }
                                }

                            }
                            // These timing fields are written for every resource, new or existing,
                            // and each date/time pair gets the same DateTime.
                            mrr.U_NrOfResources = rsc.NumberOfResources;
                            mrr.U_Qty = rsc.Quantity;
                            mrr.U_QueueStartTime = rsc.QueueStartTime;
                            mrr.U_QueueStartDate = rsc.QueueStartTime;
                            mrr.U_QueueTotal = rsc.QueueTime;
                            mrr.U_QueueEndTime = rsc.QueueEndTime;
                            mrr.U_QueueEndDate = rsc.QueueEndTime;
                            mrr.U_SetupStartTime = rsc.SetupStartTime;
                            mrr.U_SetupStartDate = rsc.SetupStartTime;
                            mrr.U_SetupTotal = rsc.SetupTime;
                            mrr.U_SetupEndTime = rsc.SetupEndTime;
                            mrr.U_SetupEndDate = rsc.SetupEndTime;
                            mrr.U_RunStartTime = rsc.RunStartTime;
                            mrr.U_RunStartDate = rsc.RunStartTime;
                            mrr.U_RunTotal = rsc.RunTime;
                            mrr.U_RunEndTime = rsc.RunEndTime;
                            mrr.U_RunEndDate = rsc.RunEndTime;
                            mrr.U_RunRate = GEtRateType(rsc.RunRateType);
                            mrr.U_RunTime = rsc.RunValue;
                            mrr.U_NrOfResources = rsc.NumberOfResources;
                            mrr.U_StockStartTime = rsc.StockStartTime;
                            mrr.U_StockStartDate = rsc.StockStartTime;
                            mrr.U_StockTotal = rsc.StockTime;
                            mrr.U_StockEndTime = rsc.StockEndTime;
                            mrr.U_StockEndDate = rsc.StockEndTime;

                            // The row total is the sum of the four phase totals. For example,
                            // queue 300, setup 600, run 3600 and stock 0 give 4500.
                            mrr.U_TotalSeconds = mrr.U_RunTotal + mrr.U_SetupTotal + mrr.U_StockTotal + mrr.U_QueueTotal;
                        }

                        //DEL UNUSED LINES
                        foreach (int i in (from x in mo.RoutingOperationResources.Select((r, p) => new { r, p }) where !item.Resources.Any(y => y.LineNum == x.r.U_LineNum) select x.p).OrderByDescending(k => k))
                        {
                            ((IUDOChildBean)mo.RoutingOperationResources).DelRowAtPos(i);
                        }
                        //DEL REMOVED FROM GANTT

                        foreach (var i in (from x in mo.RoutingOperationResources.Select((r, p) => new { r, p }) where item.Resources.Any(y => y.LineNum == x.r.U_LineNum && y.IsRemoved()) select x.p).OrderByDescending(k => k))
                        {
                            ((IUDOChildBean)mo.RoutingOperationResources).DelRowAtPos(i);
                        }
                        // The two deletion passes above remove rows from the highest position
                        // down, so a removal never shifts positions still to be deleted. The first
                        // pass drops lines absent from the package, and the second drops lines the
                        // Gantt marks as removed.
                        mo.Update();
                    }
                    catch (Exception e)
                    {
                        // Handles the error for this order only; the loop continues with the next
                        // order.
                        ExceptionHandler.RegisterErrorAndDisplay(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORSAVINGERROR", caption, e.Message), true, e);
                    }

                }
                // The success message is shown once the loop ends, even if some orders reported
                // errors.
                pbm.Stop();
                ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GanttMorSaved"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception)
            {
                //ignored
            }
            finally
            {
                // Clearing here means later reads for this form load fresh documents instead of
                // the instances edited above.
                FormDataHolder.Clear(FormUID);
                if (pbm != null) pbm.Dispose();
            }
        }
    }
}
