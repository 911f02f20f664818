/*
 * Adds small helper classes to GantDataPreparer that hold the context for turning manufacturing
 * order data into Gantt exchange objects. Each helper keeps its inputs in public fields, and its
 * methods read those fields without null checks, so the fields must be set before any method is
 * called. ManufacturingOrderCollector maps whole orders into a shared collection, and
 * OrderMappingContext turns sales order and routing operation rows into exchange lines for one
 * order. ResourceBookingFilter picks out the booked times for one resource row, and
 * CalendarRowMapper filters filled calendar and order rows and converts calendar rows into time
 * intervals.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    partial class GantDataPreparer
    {
        /// <summary>
        /// All four fields are read by CollectOrder and must be assigned before it runs; endlist is
        /// a BlockingCollection, so several threads can add to it at the same time.
        /// </summary>
        private sealed class ManufacturingOrderCollector
        {
            public Dictionary<string, ExctendedInformations> extendedInformation;
            public List<SalesOrder> salesreference;
            public List<TaskStatusHelper> taskStatuses;
            public BlockingCollection<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder> endlist;

            internal void CollectOrder(IManufacturingOrder item)
            {
                try
                {
                    CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder mor = GantDataPreparer.getMor(item, extendedInformation, salesreference, taskStatuses);
                    // getMor can return null, and such orders are left out of endlist instead of
                    // being added as empty entries.
                    if (mor != null)
                        endlist.Add(mor);
                }
                catch (Exception e)
                {
                    // A failure on one order is shown in a message box and that order is skipped,
                    // so the caller continues with the remaining orders.
                    CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(e.Message, 1, "Ok", "", "");
                }
            }
        }

        /// <summary>
        /// ManufacturingOrder and salesReference must be set before its methods are used; both are
        /// read directly.
        /// </summary>
        private sealed class OrderMappingContext
        {
            public IManufacturingOrder ManufacturingOrder;
            public List<SalesOrder> salesReference;

            internal bool IsBookedForOrder(BookedTimes p)
            {
                return p.DocEntry == ManufacturingOrder.DocEntry;
            }

            /// <summary>
            /// Each of the three lookups uses First, which throws when salesReference has no entry
            /// with the row's DocEntry, so every referenced sales order must already be loaded.
            /// Hash is a new Guid on every call, so mapping the same row twice gives two different
            /// hashes.
            /// </summary>
            internal CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderSalesOrders ToSalesOrderLine(IManufacturingOrderSalesOrders p)
            {
                return new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderSalesOrders()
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
                };
            }

            internal ManufacturingOrderOperation ToOperation(IManufacturingOrderRoutingOperations p)
            {
                // OperationQuantity casts p with "as", so an implementation other than
                // ManufacturingOrderRoutingOperations yields null and the call throws.
                // RelationType is forced to OperationOverlay whenever U_OprOverlayId is above
                // zero: an overlay id of 3 gives OperationOverlay whatever U_RelationType holds,
                // while 0 passes U_RelationType through Exchange.
                return new ManufacturingOrderOperation()
                {
                    Hash = Guid.NewGuid(),
                    LineNum = p.U_LineNum,
                    OperationCode = p.U_OprCode,
                    OperationID = p.U_RtgOprCode,
                    OperationName = GetOperationName(p.U_OprCode),
                    OperationOverrideID = GetU_RTGOPRCode(p.U_OprOverlayId, ManufacturingOrder),
                    OperationSequence = p.U_OprSequence,
                    OverrideValue = p.U_OprOverlayQty,
                    BaseMorCode = p.U_BaseMorCode,
                    BaseRtgCode = p.U_BaseRtgCode,
                    BaseRevCode = p.U_BaseRevCode,
                    BaseRtgOprCode = p.U_BaseRtgOprCode,
                    OperationQuantity = (p as ManufacturingOrderRoutingOperations).GetCalucationQuantity(),
                    IgnoreYield = p.U_IgnoreYield == YesNoType.ytYes,
                    HasAdvancedRelation = p.U_HasRelations == YesNoType.ytYes,
                    RelationType = p.U_OprOverlayId > 0 ? CylaLia.ProcessForce.Scheduling.Task.Realtions.RelationType.OperationOverlay : Exchange(p.U_RelationType),
                };
            }
        }

        /// <summary>
        /// Resource must be assigned before any predicate runs.
        /// </summary>
        private sealed class ResourceBookingFilter
        {
            public ManufacturingOrderRoutingOperationResources Resource;

            /// <summary>
            /// Each of the four predicates matches a booking on the resource row's line number, the
            /// resource code and one fixed time type letter, and they differ only in that letter.
            /// </summary>
            internal bool MatchesTimeTypeS(BookedTimes k)
            {
                return k.LineNum == ((IUDOChildBean)Resource).U_LineNum && k.RscCode == Resource.U_RscCode && k.TimeType == "S";
            }

            internal bool MatchesTimeTypeL(BookedTimes k)
            {
                return k.LineNum == ((IUDOChildBean)Resource).U_LineNum && k.RscCode == Resource.U_RscCode && k.TimeType == "L";
            }

            internal bool MatchesTimeTypeR(BookedTimes k)
            {
                return k.LineNum == ((IUDOChildBean)Resource).U_LineNum && k.RscCode == Resource.U_RscCode && k.TimeType == "R";
            }

            internal bool MatchesTimeTypeQ(BookedTimes k)
            {
                return k.LineNum == ((IUDOChildBean)Resource).U_LineNum && k.RscCode == Resource.U_RscCode && k.TimeType == "Q";
            }
        }

        private sealed partial class CalendarRowMapper
        {
            /// <summary>
            /// The casts in this class to the concrete row types throw InvalidCastException if
            /// another implementation of the interface is passed.
            /// </summary>
            internal bool IsExceptionRowFilled2(IResourceCalendarWorkingHoursExceptions p)
            {
                return ((ResourceCalendarWorkingHoursExceptions)p).IsRowFilled();
            }

            /// <summary>
            /// Start and end come from the same U_Date combined with U_FromTime and U_ToTime, so an
            /// exception interval never spans more than one date.
            /// </summary>
            internal CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval ToExceptionInterval2(IResourceCalendarWorkingHoursExceptions k)
            {
                return new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval()
                {
                    StartDate = GetDateTime(k.U_Date, k.U_FromTime),
                    EndDate = GetDateTime(k.U_Date, k.U_ToTime),
                    Remarks = k.U_Remarks
                };
            }

            internal bool IsHolidayRowFilled2(IResourceCalendarHolidays p)
            {
                return ((ResourceCalendarHolidays)p).IsRowFilled();
            }

            /// <summary>
            /// A holiday always covers 24 hours from U_Date: a date at midnight gives an interval
            /// ending at midnight of the next day, and a date that carries a time part shifts the
            /// whole window by that amount.
            /// </summary>
            internal CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval ToHolidayInterval2(IResourceCalendarHolidays k)
            {
                return new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval()
                {
                    StartDate = k.U_Date,
                    EndDate = k.U_Date.AddHours(24),
                    Remarks = k.U_Remarks
                };
            }

            internal bool IsWorkingHoursRowFilled2(IResourceCalendarWorkingHours p)
            {
                return ((CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.ResourceCalendarWorkingHours)p).IsRowFilled();
            }

            /// <summary>
            /// Gives the same result as IsExceptionRowFilled2.
            /// </summary>
            internal bool IsExceptionRowValid(IResourceCalendarWorkingHoursExceptions p)
            {
                return ((ResourceCalendarWorkingHoursExceptions)p).IsRowFilled();
            }

            /// <summary>
            /// Builds the interval the same way as ToExceptionInterval2.
            /// </summary>
            internal CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval ToExceptionIntervalCopy2(IResourceCalendarWorkingHoursExceptions k)
            {
                return new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval()
                {
                    StartDate = GetDateTime(k.U_Date, k.U_FromTime),
                    EndDate = GetDateTime(k.U_Date, k.U_ToTime),
                    Remarks = k.U_Remarks
                };
            }

            internal bool IsHolidayRowValid(IResourceCalendarHolidays p)
            {
                return ((ResourceCalendarHolidays)p).IsRowFilled();
            }

            /// <summary>
            /// Builds the interval the same way as ToHolidayInterval2, 24 hours from U_Date.
            /// </summary>
            internal CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval ToHolidayIntervalCopy2(IResourceCalendarHolidays k)
            {
                return new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ETimeInterval()
                {
                    StartDate = k.U_Date,
                    EndDate = k.U_Date.AddHours(24),
                    Remarks = k.U_Remarks
                };
            }

            internal bool IsSalesOrderRowFilled(IManufacturingOrderSalesOrders p)
            {
                return ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrderSalesOrders)p).IsRowFilled();
            }

            /// <summary>
            /// A filled row is still rejected unless the operation has a machine or a
            /// subcontractor.
            /// </summary>
            internal bool IsRoutingOperationRowFilled(IManufacturingOrderRoutingOperations p)
            {
                return ((ManufacturingOrderRoutingOperations)p).IsRowFilled() && p.HasMachineOrSubcontractor();
            }

            internal bool IsRoutingRelationRowFilled(IManufacturingOrderRoutingOperationRelations p)
            {
                return ((ManufacturingOrderRoutingOperationRelations)p).IsRowFilled();
            }

            /// <summary>
            /// Copies only the two line references, which link a relation row to its base operation
            /// line.
            /// </summary>
            internal ManufacturingOrderResourceRelations ToResourceRelation2(IManufacturingOrderRoutingOperationRelations p)
            {
                return new ManufacturingOrderResourceRelations()
                {
                    BaseOperationLine = p.U_BaseLine,
                    RelationLine = p.U_POprLine
                };
            }

            /// <summary>
            /// A resource row counts only when it is filled, has a valid setup start date and is
            /// not of the subcontracting type, so subcontracted resources are left out even when
            /// they have dates.
            /// </summary>
            internal bool IsScheduledResourceRowFilled(IManufacturingOrderRoutingOperationResources p)
            {
                return ((ManufacturingOrderRoutingOperationResources)p).IsRowFilled() && DateAndTimeConversionsToolClass.IsValidDate(p.U_SetupStartDate) && p.U_RscType != CylaLia.ProcessForce.API.Enumerators.ResourceType.Subcontracting;
            }
        }
    }
}
