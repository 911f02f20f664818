/*
 * Calls the private static getMor of the UI assembly's GantDataPreparer by reflection. It checks
 * how one in-memory manufacturing order becomes the chart's exchange order. The order is built
 * through the UDO factory but never added; it gets one routing operation and one machine resource
 * line. Before the call, the test writes display names into the preparer's static dictionaries and
 * replaces its static booked-times list with an empty one. InstallTimeFields first makes sure the
 * order table has its numeric time columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Exchange = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// The Gantt chart's data preparer: a manufacturing order becomes the chart's order, its
    /// machine-run operation and that operation's resource allocation, with the planned times,
    /// rates and resource type of the order's resource line.
    /// </summary>
    public class GanttDataPreparerTests
    {
        [Fact]
        public void OrderBecomesChartOrderWithItsOperationAndResourceAllocation()
        {
            // ApiDatabase.Prepare returns the DI company, which InstallTimeFields uses to add any
            // missing column.
            InstallTimeFields(ApiDatabase.Prepare());
            Type preparer = Type.GetType("CylaLia.ProcessForce.UI.Forms.Custom.GanttChart.GantDataPreparer, CylaLia.ProcessForce.UI", true);
            // Names the chart shows come from the preparer's caches (filled as resources load), and
            // no time is booked on the order.
            Cache(preparer, "_operations")["OP-CUT"] = "Cutting";
            // The keys are the order's operation, resource and item codes, so the asserts below
            // expect Cutting, Saw and Item one.
            Cache(preparer, "_resources")["M-SAW"] = "Saw";
            Cache(preparer, "_itemcodes")["ITEM-1"] = "Item one";
            // BookedTimes is a private nested type, so a List<BookedTimes> is built by reflection
            // and set into the static _bookedTimeList.
            Type booked = preparer.GetNestedType("BookedTimes", BindingFlags.NonPublic);
            preparer.GetField("_bookedTimeList", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(List<>).MakeGenericType(booked)));

            // DocEntry and DocNum are set by hand because the order is never added; 4711 must come
            // back as the chart order's DocEntry.
            var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            mor.DocEntry = 4711;
            mor.DocNum = 17;
            mor.U_ItemCode = "ITEM-1";
            mor.U_RtgCode = "RTG-1";
            mor.U_Quantity = 5;
            mor.U_Status = ManufacturingOrderStatus.Scheduled;
            mor.U_Freeze = YesNoType.No;
            mor.U_PlannedStartDate = new DateTime(2026, 12, 14);
            // Time fields carry only a clock value on a fixed base day. The asserts at 8:00 and
            // 8:45 show the preparer joining each time with its matching date field.
            mor.U_PlannedStartTime = new DateTime(1899, 12, 30, 8, 0, 0);
            var operation = (ManufacturingOrderRoutingOperations)mor.RoutingOperations;
            operation.U_LineNum = 1;
            operation.U_OprCode = "OP-CUT";
            operation.U_RtgOprCode = 10;
            operation.U_OprSequence = 10;
            // finishstart must come through as the chart's RelationType.FinishStart.
            operation.U_RelationType = OperationRelationType.finishstart;
            // The resource line matches the operation above by operation code OP-CUT and routing
            // operation 10.
            var resource = (ManufacturingOrderRoutingOperationResources)mor.RoutingOperationResources;
            resource.U_LineNum = 1;
            resource.U_OprCode = "OP-CUT";
            resource.U_RtgOprCode = 10;
            resource.U_RscCode = "M-SAW";
            resource.U_RscType = ResourceType.Machine;
            resource.U_Active = YesNoType.Yes;
            resource.U_Qty = 5;
            // Three minutes per piece for five pieces is the 15-minute run from 8:30 to 8:45.
            resource.U_RunRate = RateType.MinutesPerPiece;
            resource.U_RunTime = 3;
            resource.U_SetupStartDate = new DateTime(2026, 12, 14);
            resource.U_SetupStartTime = new DateTime(1899, 12, 30, 8, 0, 0);
            resource.U_RunStartDate = new DateTime(2026, 12, 14);
            resource.U_RunStartTime = new DateTime(1899, 12, 30, 8, 30, 0);
            resource.U_RunEndDate = new DateTime(2026, 12, 14);
            resource.U_RunEndTime = new DateTime(1899, 12, 30, 8, 45, 0);
            // Extended information is keyed by resource code, and its text for M-SAW must reappear
            // as the allocation's Warning.
            var extended = new Dictionary<string, ExctendedInformations>
            {
                { "M-SAW", new ExctendedInformations("Check blade", new List<AdditionalTaskDataElem>()) }
            };
            // SalesOrder is another private nested type, and getMor is given an empty list of it.
            Type salesOrder = preparer.GetNestedType("SalesOrder", BindingFlags.NonPublic);
            // getMor has more than one overload, so the one whose first parameter is
            // IManufacturingOrder is picked.
            MethodInfo getMor = preparer.GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
                .Single(m => m.Name == "getMor" && m.GetParameters()[0].ParameterType == typeof(IManufacturingOrder));

            // The method is static, so the target is null. The arguments are the order, the
            // extended information, the empty sales-order list and an empty status-helper list.
            var order = (Exchange.ManufacturingOrder)getMor.Invoke(null, new object[]
            {
                mor, extended, Activator.CreateInstance(typeof(List<>).MakeGenericType(salesOrder)), new List<TaskStatusHelper>()
            });

            Assert.NotNull(order);
            Assert.Equal(4711, order.DocEntry);
            Assert.Equal("Item one", order.ItemName);
            Assert.Equal(Exchange.ManufacturingOrderStatus.Scheduled, order.Status);
            // A scheduled, unfrozen order is expected not to need rescheduling.
            Assert.False(order.RequireReschedule);
            var chartOperation = Assert.Single(order.OperationsData);
            Assert.Equal("Cutting", chartOperation.OperationName);
            Assert.Equal(CylaLia.ProcessForce.Scheduling.Task.Realtions.RelationType.FinishStart, chartOperation.RelationType);
            var allocation = Assert.Single(order.Resources);
            Assert.Equal("Saw", allocation.ResourceName);
            Assert.Equal("Check blade", allocation.Warning);
            Assert.Equal(Exchange.ResourceType.Machine, allocation.RscType);
            Assert.Equal(Exchange.RateType.MinutesPerPiece, allocation.RunRateType);
            // The setup start joins the setup date with its 8:00 clock value, and the run end
            // joins the run date with 8:45.
            Assert.Equal(new DateTime(2026, 12, 14, 8, 0, 0), allocation.SetupStartTime);
            Assert.Equal(new DateTime(2026, 12, 14, 8, 45, 0), allocation.RunEndTime);
        }

        /// <summary>The order's time columns (hours and minutes as a number), as the database install gives them.</summary>
        static void InstallTimeFields(SAPbobsCOM.Company company)
        {
            // User fields are stored as columns with a U_ prefix, so each name is checked as U_
            // plus the name and added only when that column is missing.
            foreach (string name in new[] { "PlannedStartTime", "RequiredTime" })
            {
                using (var rs = new CylaLia.Core.DI.Database.CTRecordset(string.Empty))
                {
                    // The lookup in information_schema means a second run against the same
                    // database skips columns that already exist instead of adding them again.
                    rs.DoQuery("SELECT 1 FROM information_schema.columns WHERE table_name = @p0 AND column_name = @p1", "@DORBEFEN_OMOR", "U_" + name);
                    if (rs.RecordCount > 0)
                    {
                        continue;
                    }
                }
                var field = company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields) as SAPbobsCOM.UserFieldsMD;
                field.TableName = "@DORBEFEN_OMOR";
                field.Name = name;
                field.Description = name;
                field.Type = SAPbobsCOM.BoFieldTypes.db_Numeric;
                field.EditSize = 11;
                // Adding a field returns 0 on success; any other code fails the test.
                Assert.Equal(0, field.Add());
            }
        }

        /// <summary>
        /// Returns a private static dictionary of the preparer. Callers write into it directly, and
        /// the entries stay there for the rest of the process.
        /// </summary>
        static IDictionary Cache(Type preparer, string name)
        {
            return (IDictionary)preparer.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }
    }
}
