/*
 * Builds the Gantt exchange-data ManufacturingOrder from one manufacturing order document. It
 * copies header fields, filled sales-order rows, routing operations that have a machine or
 * subcontractor, operation relations, and resource rows whose setup start date is valid. Booked
 * times come from the shared static _bookedTimeList. When that list is not already loaded, getMor
 * loads it for this order alone and clears it again through ClearTimeBookings, on both the success
 * and the error path. Any exception is shown on the status bar and registered, and the order
 * yields null. GetU_RTGOPRCode turns an overlay line number into the routing operation code used
 * for OperationOverrideID.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using ManufacturingOrder = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder;
using ManufacturingOrderSalesOrders = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderSalesOrders;
using ApiManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;
using ResourceType = CylaLia.ProcessForce.API.Enumerators.ResourceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    internal partial class GantDataPreparer
    {
        /// <summary>
        /// Returns null in two cases: the order has no routing code, or conversion throws. A throw
        /// happens, for example, when a filled sales-order row has no matching DocEntry in
        /// salesReference. extendedInformations is passed by ref to the lookup below, so entries it
        /// adds stay with the caller's dictionary.
        /// </summary>
        internal static Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder getMor(IManufacturingOrder mor, Dictionary<string, ExctendedInformations> extendedInformations, List<SalesOrder> salesReference, List<TaskStatusHelper> taskStatuses)
        {
            // Returning here, before the try block, means no booked times are loaded for orders
            // without routing.
            if (String.IsNullOrEmpty(mor.U_RtgCode)) return null;
            // Marks whether this call loaded the shared booked-time list. Only a list loaded here
            // gets cleared here, so a list preloaded by a caller for several orders survives.
            bool loadedBookedTimes = false;
            try
            {
                // A preloaded list can hold times for many orders, which is why the next line
                // still filters by DocEntry.
                if (_bookedTimeList == null)
                {
                    _bookedTimeList = GetBookedTimes(new int[] { mor.DocEntry });
                    loadedBookedTimes = true;
                }
                BookedTimes[] bookedTimes = _bookedTimeList.Where(p => p.DocEntry == mor.DocEntry).ToArray();

                // Runs before any row is copied; the resource loop later reads i.ReceiptedQuantity
                // from these rows.
                ScheduleManager.FillReceiptedQtyOnMor(ref mor, taskStatuses);

                var inst = new Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder();
                // canEdit starts as true and RequiresRescheduling can change it through ref. The
                // cast to ApiManufacturingOrder yields null for any other implementation, so the
                // call would throw and end in the catch block.
                bool canEdit = true;
                var require = (mor as ApiManufacturingOrder).RequiresRescheduling(ref canEdit);
                inst.CanReschedule = canEdit;
                inst.RequireReschedule = require;
                inst.DocEntry = mor.DocEntry;
                inst.BomCode = mor.U_BOMCode;
                inst.Freeze = mor.U_Freeze == YesNoType.Yes;
                inst.RevisionCode = mor.U_Revision;
                inst.RevisionName = mor.RevisionName;
                inst.RtgCode = mor.U_RtgCode;
                inst.Start = GetDateTime(mor.U_PlannedStartDate, mor.U_PlannedStartTime);
                inst.DocNum = mor.DocNum;
                // Each conversion gets a new GUID, so two conversions of the same order carry
                // different Hash values.
                inst.Hash = Guid.NewGuid();
                inst.ItemCode = mor.U_ItemCode;
                inst.ItemName = GetItemName(mor.U_ItemCode);
                inst.Prority = mor.U_Priority;
                inst.Quantity = mor.U_Quantity;
                inst.TotalQuantity = mor.U_TotalQty;
                inst.ActualQty = mor.U_ActualQty;

                // Only the hour and minute of the required time are added to the date. For a time
                // of 14:30:45, the code adds 14 hours and 30 minutes, and the 45 seconds are lost.
                inst.RequiredDate = mor.U_RequiredDate.AddHours(mor.U_RequiredTime.Hour).AddMinutes(mor.U_RequiredTime.Minute);
                // A plain enum cast, so the numeric values of the two status enums must line up.
                inst.Status = (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderStatus)mor.U_Status;
                inst.Freeze = mor.U_Freeze == YesNoType.Yes;
                // salesReference is searched three times per row by the sales order DocEntry. A
                // row with no match makes First throw, and Convert.ToInt32 throws on a non-numeric
                // U_DocNo; either way the whole order returns null.
                inst.SalesOrders = mor.SalesOrders.Where(p => p.IsRowFilled()).Select(p =>
                   new ManufacturingOrderSalesOrders()
                   {
                       ItemCode = p.U_ItemCode,
                       ItemName = p.U_ItemName,
                       Quantity = p.U_Quantity,
                       LineNum = p.U_LineNum,
                       SalesOrderDocEntry = p.U_DocEntry,
                       SalesOrderDocNum = Convert.ToInt32(p.U_DocNo),
                       CardCode = salesReference.First(r => r.DocEntry == p.U_DocEntry).CardCode,
                       CardName = salesReference.First(r => r.DocEntry == p.U_DocEntry).CardName,
                       Reference = salesReference.First(r => r.DocEntry == p.U_DocEntry).Ref,
                       Hash = Guid.NewGuid()
                   }).ToList();

                // Operations are filtered by machine or subcontractor, but resources below drop
                // subcontractor rows. A subcontracted operation can therefore appear here with no
                // resource. A positive overlay id forces Finish_Finish, whatever U_RelationType
                // holds.
                inst.OperationsData = mor.RoutingOperations
                    .Where(p => p.IsRowFilled() && p.HasMachineOrSubcontractor())
                    .Select(
                    p => new ManufacturingOrderOperation()
                    {
                        Hash = Guid.NewGuid(),
                        LineNum = p.U_LineNum,
                        OperationCode = p.U_OprCode,
                        OperationID = p.U_RtgOprCode,
                        OperationName = GetOperationName(p.U_OprCode),
                        OperationOverrideID = GetU_RTGOPRCode(p.U_OprOverlayId, mor),
                        OperationSequence = p.U_OprSequence,
                        OverrideValue = p.U_OprOverlayQty,
                        BaseMorCode = p.U_BaseMorCode,
                        BaseRtgCode = p.U_BaseRtgCode,
                        BaseRevCode = p.U_BaseRevCode,
                        BaseRtgOprCode = p.U_BaseRtgOprCode,
                        OperationQuantity = (p as ManufacturingOrderRoutingOperations).GetCalucationQuantity(),
                        IgnoreYield = p.U_IgnoreYield == YesNoType.Yes,
                        HasAdvancedRelation = p.U_HasRelations == YesNoType.Yes,
                        RelationType = p.U_OprOverlayId > 0 ? RelationType.Finish_Finish : Exchange(p.U_RelationType),
                    }).ToList();

                // Only filled relation rows are kept, and their line numbers are copied unchanged.
                inst.Relations = mor.RoutingOperationRelations.Where(p => p.IsRowFilled()).Select(p =>
                  new ManufacturingOrderResourceRelations()
                  {
                      BaseOperationLine = p.U_BaseLine,
                      RelationLine = p.U_POprLine
                  }).ToList();

                inst.Resources = new List<ManufacturingOrderResources>();

                // Resource rows are kept only if filled, with a valid setup start date, and not of
                // Subcontractor type.
                foreach (ManufacturingOrderRoutingOperationResources i in mor.RoutingOperationResources.Where(p => p.IsRowFilled()
                && DateAndTimeConversionsToolClass.IsValidDate(p.U_SetupStartDate)
                && p.U_RscType != ResourceType.Subcontractor))
                {
                    // result is assigned by the out parameter of the next call.
                    Result result = null;

                    var item = SchedulingTools.GetExtendedInformation(String.Empty, i, ref extendedInformations, out result);
                    // A failed lookup is displayed and registered but does not skip the row; item
                    // still supplies Warning and AdditionalTaskData.
                    if (!result.Success)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(result);
                    }

                    // For each time type code, the first booking matching this line and resource
                    // code is taken. A type with no booking shows as TimeSpan.Zero in the
                    // completed fields below.
                    var resTime = bookedTimes.FirstOrDefault(k => k.LineNum == i.U_LineNum && k.RscCode == i.U_RscCode && k.TimeType == "S");
                    var stkTime = bookedTimes.FirstOrDefault(k => k.LineNum == i.U_LineNum && k.RscCode == i.U_RscCode && k.TimeType == "L");
                    var runTime = bookedTimes.FirstOrDefault(k => k.LineNum == i.U_LineNum && k.RscCode == i.U_RscCode && k.TimeType == "R");
                    var qudTime = bookedTimes.FirstOrDefault(k => k.LineNum == i.U_LineNum && k.RscCode == i.U_RscCode && k.TimeType == "Q");

                    var resource =
                        new ManufacturingOrderResources()
                        {
                            MachineLineNum = i.U_MachineLineNum,
                            Remarks = i.U_Remarks,
                            Hash = Guid.NewGuid(),
                            LineNum = i.U_LineNum,
                            MachineCode = i.U_MachineCode,
                            OperationCode = i.U_OprCode,
                            BaseRscLineNum = i.U_BaseRscLine,
                            OriginalStartDateTime = i.OriginalMinStartTime,
                            OperationID = i.U_RtgOprCode,
                            QueueEndTime = GetDateTime(i.U_QueueEndDate, i.U_QueueEndTime),
                            QueueRateType = (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType)i.U_QueueRate,
                            QueueStartTime = GetDateTime(i.U_QueueStartDate, i.U_QueueStartTime),
                            QueueTime = i.U_QueueTotal,
                            QueueValue = i.U_QueueTime,
                            SetupEndTime = GetDateTime(i.U_SetupEndDate, i.U_SetupEndTime),
                            SetupRateType = (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType)i.U_SetupRate,
                            SetupStartTime = GetDateTime(i.U_SetupStartDate, i.U_SetupStartTime),
                            SetupTime = i.U_SetupTotal,
                            SetupValue = i.U_SetupTime,

                            QueueCompleated = qudTime == null ? TimeSpan.Zero : qudTime.Time,
                            RunCompleated = runTime == null ? TimeSpan.Zero : runTime.Time,
                            SetupComleated = resTime == null ? TimeSpan.Zero : resTime.Time,
                            StockCompleated = stkTime == null ? TimeSpan.Zero : stkTime.Time,

                            RunEndTime = GetDateTime(i.U_RunEndDate, i.U_RunEndTime),
                            RunRateType = (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType)i.U_RunRate,
                            RunStartTime = GetDateTime(i.U_RunStartDate, i.U_RunStartTime),
                            RunTime = i.U_RunTotal,
                            RunValue = i.U_RunTime,
                            StockEndTime = GetDateTime(i.U_StockEndDate, i.U_StockEndTime),
                            StockRateType = (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType)i.U_StockRate,
                            StockStartTime = GetDateTime(i.U_StockStartDate, i.U_StockStartTime),
                            StockTime = i.U_StockTotal,
                            StockValue = i.U_StockTime,
                            ResourceCode = i.U_RscCode,
                            Status = i.Status,

                            Freeze = i.U_Freeze == YesNoType.Yes,
                            ResourceQuantity = i.U_Qty,
                            ResourceName = GetResourceName(i.U_RscCode),
                            RscType = (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType)i.U_RscType,
                            NumberOfResources = i.U_NrOfResources,

                            HasCycles = i.U_HasCycles == YesNoType.Yes,
                            CycleCapacity = i.U_CycleCap,
                            Active = i.U_Active == YesNoType.Yes,
                            Quantity = i.U_Qty,
                            ReceiptedQuantity = i.ReceiptedQuantity,
                            Warning = item.Warning,
                            AdditionalTaskData = item.AdditionalTaskData
                        };
                    resource.Freeze = i.U_Freeze == YesNoType.Yes;
                    inst.Resources.Add(resource);
                }
                // The flag is reset after clearing. If Validate then throws, the catch block sees
                // false and does not clear a second time.
                if (loadedBookedTimes) { ClearTimeBookings(); loadedBookedTimes = false; }
                inst.Validate();
                return inst;
            }
            catch (Exception exc)
            {
                // Drops a list loaded only for this order, so a later call does not reuse its
                // times.
                if (loadedBookedTimes) ClearTimeBookings();
                // The same message key, DocNum and exception text go both to the status bar and to
                // the error registration.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_GantLoadMORError", mor.DocNum, exc.Message);
                ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_GantLoadMORError", mor.DocNum, exc.Message), true, exc);

                return null;
            }
        }

        private static int GetU_RTGOPRCode(int p, IManufacturingOrder mor)
        {
            if (p > 0)
            {
                var r = mor.RoutingOperations.FirstOrDefault(k => k.U_LineNum == p);
                if (r != null) return r.U_RtgOprCode;
            }
            return 0;
        }
    }
}
