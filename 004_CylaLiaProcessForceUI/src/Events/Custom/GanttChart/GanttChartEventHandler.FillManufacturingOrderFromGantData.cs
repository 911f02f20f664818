/*
 * Writes the schedule planned on a Gantt chart for one manufacturing order back into that order
 * and saves it. The order's bill of materials comes from the shared `boms` list, or is loaded and
 * added to it. Status, priority, freeze flag and the overall planned window are copied first, then
 * the dates of each internal routing operation. Each allocation the chart did not delete then
 * becomes a new resource line, with properties copied from the bill of materials, or updates the
 * line it already has. Lines the chart deleted and inactive lines are removed, the order is
 * updated, and any matched normalization entries are stored after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.Scheduling.Task;

    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns the order's DocNum as read before the update. `boms` works as a cache shared
        /// with the caller and grows when a bill of materials is loaded. `resoiurceRelatedTools`
        /// maps a related tools group to the line number of a machine line added here. Because it
        /// is passed in, entries made for one order stay visible to later calls that get the same
        /// dictionary.
        /// </summary>
        private int FillManufacturingOrderFromGantData(CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder item, Dictionary<string, int> resoiurceRelatedTools,
            List<PlanningNormalizatiionData> thisMorNormalization, IManufacturingOrder mor, List<IBillOfMaterial> boms)
        {
            // On a miss the bill of materials is loaded by the order's code and added to `boms`,
            // so a later call for the same code reuses that object.
            var bom = boms.FirstOrDefault(x => x.Code == mor.U_BOMCode);
            if (bom == null)
            {
                bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkOrderBillOfMaterials) as IBillOfMaterial;
                var isbom = ((IUDOBean)bom);
                isbom.GetByKey(mor.U_BOMCode);

                boms.Add(bom);
            }

            // The chart status is converted to the order status by its numeric value.
            mor.U_Status = (ManufacturingOrderStatus)item.Status;
            mor.U_Priority = item.Prority;

            // The planned window runs from the earliest operation start to the latest operation
            // end, and external operations count here too. For example, operations at 08:00–10:00
            // and 09:30–14:00 give a window of 08:00 to 14:00.
            var minSt = item.OperationsData.Min(x => x.OperationStartTime);
            var maxEn = item.OperationsData.Max(x => x.OperationEndDate);



            // Each timestamp goes into both the date field and the time field.
            mor.U_PlannedStartDate = minSt;
            mor.U_PlannedStartTime = minSt;
            mor.U_PlannedEndDate = maxEn;
            mor.U_PlannedEndTime = maxEn;


            (mor as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).U_AbsManTime = maxEn - minSt;

            // The number is read before the lines are rewritten and the order is updated.
            int ret = mor.DocNum;

            mor.U_Freeze = item.Freeze ? YesNoType.yntYes : YesNoType.yntNo;

            // Only non-external operations are written. An operation with no routing line whose
            // `U_RtgOprCode` equals its ID is skipped.
            foreach (var opr in item.OperationsData.Where(x => x.OperationType != OperationType.External))
            {
                var routOp = mor.RoutingOperations.FirstOrDefault(x => x.U_RtgOprCode == opr.OperationID) as ManufacturingOrderRoutingOperations;
                if (routOp != null)
                {
                    routOp.U_OperStartDate = opr.OperationStartTime;
                    routOp.U_OperStartTime = opr.OperationStartTime;
                    routOp.U_OperEndDate = opr.OperationEndDate;
                    routOp.U_OperEndTime = opr.OperationEndDate;

                    // The cast to int drops fractional seconds. An operation of 2 h 30 min gives
                    // 9000.
                    routOp.U_TotalSeconds = (int)(opr.OperationEndDate - opr.OperationStartTime).TotalSeconds;
                }
            }

            // Deleted allocations are skipped here and removed after the loop. Sorting by resource
            // type decides which allocations come first. A new line that has a tools group reads
            // the machine line that an earlier allocation of the same group stored in
            // `resoiurceRelatedTools`.
            foreach (ManufacturingOrderResources rsc in item.Resources.Where(x => x.TaskState != TaskState.Deleted).OrderBy(x => x.RscType))
            {
                ManufacturingOrderRoutingOperationResources rscLine = null;
                if (rsc.TaskState == TaskState.Inserted)
                {

                    // The last row is reused when it is empty, and otherwise a row is added. The
                    // collection object stands for its current row, so the cast below reads and
                    // writes whichever row is current.
                    mor.RoutingOperationResources.SetCurrentLine(mor.RoutingOperationResources.Count - 1);

                    if (((ManufacturingOrderRoutingOperationResources)(mor).RoutingOperationResources).IsRowFilled())
                    {
                        mor.RoutingOperationResources.Add();
                    }

                    rscLine = (ManufacturingOrderRoutingOperationResources)(mor).RoutingOperationResources;

                    if (!string.IsNullOrEmpty(rsc.RelatedToolsGroup) && rsc.RscType == Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Machine)
                    {
                        // `Dictionary.Add` throws if the same tools group is added twice, which
                        // happens with two new machine lines of one group on the same dictionary.
                        resoiurceRelatedTools.Add(rsc.RelatedToolsGroup, rscLine.U_LineNum);
                    }


                    rscLine.U_OprCode = rsc.OperationCode;

                    rscLine.U_RtgOprCode = rsc.OperationID;
                    rscLine.U_RscCode = rsc.ResourceCode;
                    // A created allocation takes its own chart line number as the base line. Any
                    // other allocation takes the base line the chart holds for it.
                    if (rsc.Created)
                    {
                        rscLine.U_BaseRscLine = rsc.LineNum;
                    }
                    else
                    {
                        rscLine.U_BaseRscLine = rsc.BaseRscLineNum;
                    }
                    // The chart item now carries the document's line number instead of its earlier
                    // one.
                    rsc.LineNum = rscLine.U_LineNum;
                    rscLine.U_Freeze = rsc.Freeze ? YesNoType.yntYes : YesNoType.yntNo;

                    rscLine.U_StockRate = GEtRateType(rsc.StockRateType);
                    rscLine.U_StockTime = rsc.StockValue;


                    rscLine.U_RunRate = GEtRateType(rsc.RunRateType);
                    rscLine.U_RunTime = rsc.RunValue;


                    rscLine.U_SetupRate = GEtRateType(rsc.SetupRateType);
                    rscLine.U_SetupTime = rsc.SetupValue;

                    rscLine.U_QueueRate = GEtRateType(rsc.QueueRateType);
                    rscLine.U_QueueTime = rsc.QueueValue;

                    rscLine.U_HasCycles = rsc.HasCycles ? YesNoType.yntYes : YesNoType.yntNo;
                    rscLine.U_CycleCap = rsc.CycleCapacity;

                    if (!string.IsNullOrEmpty(rsc.MachineCode))
                    {
                        rscLine.U_MachineCode = rsc.MachineCode;
                        // Without a related tools group the line keeps the machine line the chart
                        // gives; otherwise it takes the machine line added in this save.
                        rscLine.U_MachineLineNum = String.IsNullOrEmpty(rsc.RelatedToolsGroup) ? rsc.MachineLineNum : resoiurceRelatedTools[rsc.RelatedToolsGroup];
                    }

                    rscLine.U_Active = YesNoType.yntYes;



                    // `bomToTake` is the same object as `bom`. `GetByKey` below therefore reloads
                    // that shared object, so later allocations and the `boms` list see the bill of
                    // materials loaded there.
                    var bomToTake = bom;

                    IBillOfMaterialRoutingOperationResources bomRscLine = null;


                    // When the allocation names a different bill of materials, its line is found
                    // by the chart's own values and `BaseRscLineNum`. Otherwise the lookup uses
                    // the values just written to the new line, including the base line chosen
                    // above.
                    if (!String.IsNullOrEmpty(rsc.BOMCode) && bom.Code != rsc.BOMCode)
                    {
                        bomToTake.GetByKey(rsc.BOMCode);
                        bomRscLine = bomToTake.RoutingOperationResources.FirstOrDefault(x => x.U_OprCode == rsc.OperationCode && x.U_RtgOprCode == rsc.OperationID && x.U_RscCode == rsc.ResourceCode && x.U_LineNum == rsc.BaseRscLineNum);
                    }
                    else
                    {
                        bomRscLine = bomToTake.RoutingOperationResources.FirstOrDefault(x => x.U_OprCode == rscLine.U_OprCode && x.U_RtgOprCode == rscLine.U_RtgOprCode && x.U_RscCode == rscLine.U_RscCode && x.U_LineNum == rscLine.U_BaseRscLine);
                    }

                    // Properties are copied only when the matched line has at least one property
                    // row with its code.
                    if (bomRscLine != null && bomToTake.RoutingsOperationResourceProperties.Any(x => x.U_RtOpRscCode == bomRscLine.U_RtgOprRscCode))
                    {
                        // An empty last row is reused, and otherwise a new row is started.
                        if ((mor.RoutingOperationResourceProperties as ManufacturingOrderRoutingOperationResourceProperties).IsRowFilled())
                        {
                            mor.RoutingOperationResourceProperties.Add();
                        }

                        // Each property fills the current row, and the `Add` at the end of the
                        // loop opens the next one. An empty row is left behind after the last
                        // property, and the filled-row check above reuses it next time.
                        foreach (var prop in bomToTake.RoutingsOperationResourceProperties.Where(x => x.U_RtOpRscCode == bomRscLine.U_RtgOprRscCode))
                        {
                            mor.RoutingOperationResourceProperties.U_OprCode = prop.U_OprCode;
                            mor.RoutingOperationResourceProperties.U_PrpCode = prop.U_PrpCode;
                            mor.RoutingOperationResourceProperties.U_PrpConType = prop.U_PrpConType;
                            mor.RoutingOperationResourceProperties.U_PrpConValue = prop.U_PrpConValue;
                            mor.RoutingOperationResourceProperties.U_PrpConValueTo = prop.U_PrpConValueTo;
                            mor.RoutingOperationResourceProperties.U_RtgOprCode = rscLine.U_RtgOprCode;
                            mor.RoutingOperationResourceProperties.U_RtOpRscCode = prop.U_RtOpRscCode;
                            mor.RoutingOperationResourceProperties.U_UnitOfMeasure = prop.U_UnitOfMeasure;
                            mor.RoutingOperationResourceProperties.U_WordCode = prop.U_WordCode;
                            mor.RoutingOperationResourceProperties.U_Remarks = prop.U_Remarks;

                            var isbomrs = prop;

                            // A user field is copied only when both sides have the same value type
                            // and the source value is neither null nor empty. Any exception for
                            // one field is swallowed, and that field keeps its value.
                            foreach (var udfName in isbomrs.UDFItems.getUDFNames())
                            {
                                try
                                {
                                    if (mor.RoutingOperationResourceProperties.UDFItems.Item(udfName).GetValueType() == isbomrs.UDFItems.Item(udfName).GetValueType() && isbomrs.UDFItems.Item(udfName).Value != null && !string.IsNullOrEmpty(isbomrs.UDFItems.Item(udfName).Value.ToString()))
                                    {
                                        mor.RoutingOperationResourceProperties.UDFItems.Item(udfName).Value = isbomrs.UDFItems.Item(udfName).Value;
                                    }
                                }
                                catch
                                {
                                }
                            }


                            mor.RoutingOperationResourceProperties.Add();
                        }
                    }
                }
                else
                {
                    // `First` throws when no line has the allocation's `LineNum`.
                    rscLine = (ManufacturingOrderRoutingOperationResources)((mor).RoutingOperationResources).First(x => x.U_LineNum == rsc.LineNum);

                    // Only the change to inactive is written here. Lines marked inactive are
                    // deleted after the loop.
                    if (rsc.Status == CylaLia.ProcessForce.Scheduling.Task.TaskStatus.Inactive)
                    {
                        rscLine.U_Active = YesNoType.yntNo;
                    }

                    rscLine.U_Qty = rsc.Quantity;

                    // Rates, unit times and cycle data are refreshed only when the resource has
                    // changed. Setup and run rates and times are written again for every
                    // allocation further down.
                    if (rscLine.U_RscCode != rsc.ResourceCode)
                    {
                        rscLine.U_RscCode = rsc.ResourceCode;

                        rscLine.U_StockRate = GEtRateType(rsc.StockRateType);
                        rscLine.U_StockTime = rsc.StockValue;

                        rscLine.U_RunRate = GEtRateType(rsc.RunRateType);
                        rscLine.U_RunTime = rsc.RunValue;

                        rscLine.U_SetupRate = GEtRateType(rsc.SetupRateType);
                        rscLine.U_SetupTime = rsc.SetupValue;

                        rscLine.U_QueueRate = GEtRateType(rsc.QueueRateType);
                        rscLine.U_Freeze = rsc.Freeze ? YesNoType.yntYes : YesNoType.yntNo;
                        rscLine.U_QueueTime = rsc.QueueValue;

                        rscLine.U_HasCycles = rsc.HasCycles ? YesNoType.yntYes : YesNoType.yntNo;
                        rscLine.U_CycleCap = rsc.CycleCapacity;
                    }

                    if (rscLine.U_MachineCode != rsc.MachineCode)
                    {
                        // The machine code is set through the field dictionary rather than through
                        // the property setter.
                        rscLine.FieldDictionary.SetValueWithoutHandling("U_MachineCode", rsc.MachineCode);
                        if (String.IsNullOrEmpty(rsc.RelatedToolsGroup))
                        {
                            rscLine.U_MachineLineNum = rsc.MachineLineNum;
                        }
                        else
                        {
                            int machineLineNum;
                            // Unlike the lookup for a new line, a tools group with no machine line
                            // stored here falls back to the chart's machine line number.
                            rscLine.U_MachineLineNum = resoiurceRelatedTools.TryGetValue(rsc.RelatedToolsGroup, out machineLineNum) ? machineLineNum : rsc.MachineLineNum;
                        }
                    }
                }

                // From here on both branches get the chart's quantity, freeze flag and the start,
                // end and total of each phase.
                rscLine.U_NrOfResources = rsc.NumberOfResources;

                rscLine.U_Freeze = rsc.Freeze ? YesNoType.yntYes : YesNoType.yntNo;

                rscLine.U_Qty = rsc.Quantity;

                rscLine.U_QueueStartTime = rsc.QueueStartTime;
                rscLine.U_QueueStartDate = rsc.QueueStartTime;
                rscLine.U_QueueTotal = rsc.QueueTime;
                rscLine.U_QueueEndTime = rsc.QueueEndTime;
                rscLine.U_QueueEndDate = rsc.QueueEndTime;

                rscLine.U_SetupStartTime = rsc.SetupStartTime;
                rscLine.U_SetupStartDate = rsc.SetupStartTime;
                rscLine.U_SetupTotal = rsc.SetupEffort;
                rscLine.U_SetupTime = rsc.SetupValue;
                rscLine.U_SetupRate = GEtRateType(rsc.SetupRateType);
                rscLine.U_SetupEndTime = rsc.SetupEndTime;
                rscLine.U_SetupEndDate = rsc.SetupEndTime;

                rscLine.U_RunStartTime = rsc.RunStartTime;
                rscLine.U_RunStartDate = rsc.RunStartTime;
                rscLine.U_RunTotal = rsc.RunTime;
                rscLine.U_RunEndTime = rsc.RunEndTime;
                rscLine.U_RunEndDate = rsc.RunEndTime;
                rscLine.U_RunRate = GEtRateType(rsc.RunRateType);
                rscLine.U_RunTime = rsc.RunValue;
                rscLine.U_NrOfResources = rsc.NumberOfResources;

                rscLine.U_StockStartTime = rsc.StockStartTime;
                rscLine.U_StockStartDate = rsc.StockStartTime;
                rscLine.U_StockTotal = rsc.StockTime;
                rscLine.U_StockEndTime = rsc.StockEndTime;
                rscLine.U_StockEndDate = rsc.StockEndTime;

                // The total is the sum of the four phase totals. For example, run 3600, setup 600,
                // stock 0 and queue 300 give 4500.
                rscLine.U_TotalSeconds = rscLine.U_RunTotal + rscLine.U_SetupTotal + rscLine.U_StockTotal + rscLine.U_QueueTotal;

                // Normalization entries are matched on order DocEntry and resource line number. They
                // get merged date and time values for each phase start and end.
                if (thisMorNormalization.Any(x => x.BaseEntry == mor.DocEntry && x.BaseLine == rscLine.U_LineNum))
                {
                    // `Any` has just matched, so this entry is never null. Only the first matching
                    // entry is updated.
                    var norm = thisMorNormalization.FirstOrDefault(x => x.BaseEntry == mor.DocEntry && x.BaseLine == rscLine.U_LineNum);
                    norm.ToRunEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.RunEnd, rsc.RunEndTime);
                    norm.ToQueueEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.QueueEnd, rsc.QueueEndTime);
                    norm.ToStockEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.StockEnd, rsc.StockEndTime);
                    norm.ToSetupEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.SetupEnd, rsc.SetupEndTime);

                    norm.ToRunStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.RunStart, rsc.RunStartTime);
                    norm.ToQueueStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.QueueStart, rsc.QueueStartTime);
                    norm.ToStockStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.StockStart, rsc.StockStartTime);
                    norm.ToSetupStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(rsc.SetupStart, rsc.SetupStartTime);
                }
            }

            // Lines of the allocations the chart deleted go first. Rows are removed by their
            // position, highest first, so removing one does not shift the positions still to be
            // removed.
            foreach (var localresline in mor.RoutingOperationResources.Select((x, position) => new { x, position }).Where(p => item.Resources.Any(y => y.TaskState == TaskState.Deleted && y.LineNum == p.x.U_LineNum)).Select(p => p.position).OrderByDescending(x => x))
            {
                // Positions come from the line list as it stood before this pass, and are removed
                // highest first.
                mor.RoutingOperationResources.DelRowAtPos(localresline);
            }
            // Positions are worked out again after the deletions above. This pass removes every
            // inactive line, including those the loop marked inactive.
            foreach (var localresline in mor.RoutingOperationResources.Select((x, position) => new { x, position }).Where(p => p.x.U_Active == YesNoType.yntNo).Select(p => p.position).OrderByDescending(x => x))
            {
                mor.RoutingOperationResources.DelRowAtPos(localresline);
            }

            (mor as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).UpdateSchedulingInfo();
            // The order is saved only after its scheduling information is updated.
            mor.Update();

            // Normalization entries are stored only when there are any, and only after the order
            // update has run.
            if (thisMorNormalization.Any()) AddNormalizationsObject(thisMorNormalization);
            return ret;
        }
    }
}
