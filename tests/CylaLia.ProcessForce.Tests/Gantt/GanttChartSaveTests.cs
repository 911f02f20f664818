/*
 * Exercises the non-public save paths of the Gantt chart event handler, reached by reflection,
 * against fresh databases. Two tests first add a manufacturing order through the UDO factory. Each
 * then builds the SchedulingDataPackage the chart would hand back and invokes
 * SaveManufacturingOrders with it and a form id. They check the result by reading the user tables
 * directly with a recordset. The third test seeds a user-settings row, calls SaveResourceWidth and
 * checks that both settings are present. The UI application must be connected and stored in
 * ConnectionHolder before the handler is invoked; the orders are added before that.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Exchange = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// The Gantt chart screen's OK (GanttChartEventHandler.ItemEvents, .SaveAndLinks, .FillManufacturingOrderFromGantData): the orders the chart hands back
    /// are written into the manufacturing orders: a moved allocation's times and totals into its
    /// resource line, a deleted allocation's line out, the status, and the operation's and order's
    /// start and end from the lines; a tool added to a stored machine; the resource width saved
    /// beside the user's other settings.
    /// </summary>
    public class GanttChartSaveTests
    {
        [Fact]
        public void ChartsOrdersAreWrittenIntoTheManufacturingOrders()
        {
            FreshDatabase.Make("sbo_test_gantt_save", "ManufacturingOrder", "Resources", "Configuration", "BillOfMaterials");
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = "GANTT-1";
            order.U_Quantity = 2;
            order.U_Status = ManufacturingOrderStatus.NotScheduled;
            // The order has a single routing operation with code 1, and the chart's OperationID 1
            // below refers back to it.
            order.RoutingOperations.U_RtgOprCode = 1;
            order.RoutingOperations.U_OprSequence = 10;
            var line = (ManufacturingOrderRoutingOperationResources)order.RoutingOperationResources;
            foreach (string resource in new[] { "PRESS", "DRILL" })
            {
                if (resource == "DRILL")
                    ((IUDOChildBean)line).Add();
                line.U_RtgOprCode = 1;
                line.U_RscCode = resource;
                line.U_RscType = ResourceType.Machine;
                line.U_Active = YesNoType.Yes;
                line.U_NrOfResources = 1;
                line.U_Qty = 2;
            }
            // Add returns 0 on success; otherwise the bean's error description becomes the failure
            // message.
            Assert.True(order.Add() == 0, ((UDOBean)order).ErrorDescription);

            // the chart moved the press to Monday 4 January 2027, setup 8:00-9:00 and run 9:00-11:00,
            // and deleted the drill's allocation
            DateTime at8 = new DateTime(2027, 1, 4, 8, 0, 0), at9 = at8.AddHours(1), at11 = at8.AddHours(3);
            // The chart's copy of the order is tied to the stored one by DocEntry, and its
            // Scheduled status is expected to be stored as SC.
            var chartOrder = new Exchange.ManufacturingOrder
            {
                DocEntry = order.DocEntry,
                Status = Exchange.ManufacturingOrderStatus.Scheduled,
                OperationsData = new List<Exchange.ManufacturingOrderOperation>
                {
                    new Exchange.ManufacturingOrderOperation { OperationID = 1, OperationStartTime = at8, OperationEndDate = at11 }
                },
                Resources = new List<Exchange.ManufacturingOrderResources>
                {
                    new Exchange.ManufacturingOrderResources
                    {
                        LineNum = 1, OperationID = 1, ResourceCode = "PRESS", Quantity = 2, NumberOfResources = 1,
                        SetupRateType = Exchange.RateType.FixedHours, SetupValue = 1, RunRateType = Exchange.RateType.HoursPerPiece, RunValue = 1,
                        QueueStartTime = at8, QueueEndTime = at8, SetupStartTime = at8, SetupEndTime = at9, SetupTime = TimeSpan.FromHours(1),
                        RunStartTime = at9, RunEndTime = at11, RunTime = TimeSpan.FromHours(2), StockStartTime = at11, StockEndTime = at11,
                    },
                    new Exchange.ManufacturingOrderResources { LineNum = 2, OperationID = 1, ResourceCode = "DRILL", TaskState = TaskState.Deleted },
                },
            };
            // Calendars and normalization data are given as empty lists rather than left unset.
            var package = new Exchange.SchedulingDataPackage
            {
                ManufacturingOrders = new List<Exchange.ManufacturingOrder> { chartOrder },
                Callendars = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.CalendarModel>(),
                NormalizationData = new List<Exchange.PlanningNormalizatiionData>(),
            };

            // Connects to the running UI client and stores its application in ConnectionHolder,
            // which the handler uses.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Type handlerType = Type.GetType("CylaLia.ProcessForce.UI.Events.Custom.GanttChart.GanttChartEventHandler, CylaLia.ProcessForce.UI", true);
            object handler = Activator.CreateInstance(handlerType, true);
            // SaveManufacturingOrders is a non-public instance method and takes the package and
            // the form's unique id.
            handlerType.GetMethod("SaveManufacturingOrders", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { package, "GanttForm" });

            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Only one row may remain in MOR16, because the drill's allocation was marked Deleted.
            rs.DoQuery("SELECT \"U_RscCode\", \"U_SetupStartTime\", \"U_RunStartTime\", \"U_RunEndTime\", \"U_SetupTotal\", \"U_TotalSeconds\" FROM \"@DORBEFEN_MOR16\"");
            Assert.Equal(1, rs.RecordCount);
            // Times are stored as hour-minute numbers, so 8:00 reads as 800 and 11:00 as 1100.
            // U_SetupTotal is 3600 seconds for the one-hour setup. U_TotalSeconds is 10800, which
            // is 3600 for setup plus 7200 for the run.
            Assert.Equal("PRESS 800 900 1100 3600 10800", string.Format("{0} {1} {2} {3} {4} {5}", rs.Fields.Item(0).Value, rs.Fields.Item(1).Value,
                rs.Fields.Item(2).Value, rs.Fields.Item(3).Value, rs.Fields.Item(4).Value, rs.Fields.Item(5).Value));
            // The operation's start and end come from the remaining press line: 800 and 1100.
            rs.DoQuery("SELECT \"U_OperStartTime\", \"U_OperEndTime\" FROM \"@DORBEFEN_MOR12\"");
            Assert.Equal("800 1100", string.Format("{0} {1}", rs.Fields.Item(0).Value, rs.Fields.Item(1).Value));
            rs.DoQuery("SELECT \"U_Status\", \"U_PlannedStartDate\", \"U_PlannedStartTime\", \"U_PlannedEndTime\" FROM \"@DORBEFEN_OMOR\"");
            // Status Scheduled is stored as the code SC.
            Assert.Equal("SC", rs.Fields.Item(0).Value);
            // The planned start date is at8's day with no time part, and the planned start and end
            // times are again hour-minute numbers.
            Assert.Equal(new DateTime(2027, 1, 4), Convert.ToDateTime(rs.Fields.Item(1).Value));
            Assert.Equal(800, Convert.ToInt32(rs.Fields.Item(2).Value));
            Assert.Equal(1100, Convert.ToInt32(rs.Fields.Item(3).Value));
        }

        [Fact]
        public void AToolAddedOnTheChartToAStoredMachineIsSaved()
        {
            FreshDatabase.Make("sbo_test_gantt_tool", "ManufacturingOrder", "Resources", "Configuration", "BillOfMaterials");
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = "GANTT-2";
            order.U_Quantity = 1;
            order.RoutingOperations.U_RtgOprCode = 1;
            order.RoutingOperations.U_OprSequence = 10;
            var line = (ManufacturingOrderRoutingOperationResources)order.RoutingOperationResources;
            line.U_RtgOprCode = 1;
            line.U_RscCode = "PRESS";
            line.U_RscType = ResourceType.Machine;
            line.U_Active = YesNoType.Yes;
            Assert.True(order.Add() == 0, ((UDOBean)order).ErrorDescription);

            // the chart added the tool DIE to the stored press (line 1), with no tools group
            DateTime at8 = new DateTime(2027, 1, 4, 8, 0, 0);
            var chartOrder = new Exchange.ManufacturingOrder
            {
                DocEntry = order.DocEntry,
                Status = Exchange.ManufacturingOrderStatus.Scheduled,
                OperationsData = new List<Exchange.ManufacturingOrderOperation>
                {
                    new Exchange.ManufacturingOrderOperation { OperationID = 1, OperationStartTime = at8, OperationEndDate = at8.AddHours(1) }
                },
                Resources = new List<Exchange.ManufacturingOrderResources>
                {
                    new Exchange.ManufacturingOrderResources { LineNum = 1, OperationID = 1, ResourceCode = "PRESS", RscType = Exchange.ResourceType.Machine, Quantity = 1, NumberOfResources = 1 },
                    new Exchange.ManufacturingOrderResources
                    {
                        OperationID = 1, ResourceCode = "DIE", RscType = Exchange.ResourceType.Tool, TaskState = TaskState.Inserted, Created = true,
                        MachineCode = "PRESS", MachineLineNum = 1, Quantity = 1, NumberOfResources = 1,
                    },
                },
            };
            var package = new Exchange.SchedulingDataPackage
            {
                ManufacturingOrders = new List<Exchange.ManufacturingOrder> { chartOrder },
                Callendars = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.CalendarModel>(),
                NormalizationData = new List<Exchange.PlanningNormalizatiionData>(),
            };

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Type handlerType = Type.GetType("CylaLia.ProcessForce.UI.Events.Custom.GanttChart.GanttChartEventHandler, CylaLia.ProcessForce.UI", true);
            object handler = Activator.CreateInstance(handlerType, true);
            // Same non-public save entry point as in the first test, with the package and the form
            // id.
            handlerType.GetMethod("SaveManufacturingOrders", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { package, "GanttForm" });

            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // The tool is looked up by its code and must be written exactly once, carrying the
            // press's code and line number.
            rs.DoQuery("SELECT \"U_MachineCode\", \"U_MachineLineNum\" FROM \"@DORBEFEN_MOR16\" WHERE \"U_RscCode\" = 'DIE'");
            Assert.Equal(1, rs.RecordCount);
            Assert.Equal("PRESS 1", string.Format("{0} {1}", rs.Fields.Item(0).Value, rs.Fields.Item(1).Value));
        }

        [Fact]
        public void TheResourceWidthKeepsTheUsersOtherSettings()
        {
            // Only the UserSetings set is prepared, since this test touches nothing but the
            // settings table.
            FreshDatabase.Make("sbo_test_gantt_width", "UserSetings");
            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Seeds another setting, GanttMORColumnOrders, for the current user (UserSignature);
            // saving the width must leave it unchanged.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OUST\" (\"Code\", \"Name\", \"U_UserSign\", \"U_Settting\", \"U_Value\") VALUES ('S1', 'S1', "
                + ConnectionHolder.Company.UserSignature + ", 'GanttMORColumnOrders', '2,0,5')");

            Type handlerType = Type.GetType("CylaLia.ProcessForce.UI.Events.Custom.GanttChart.GanttChartEventHandler, CylaLia.ProcessForce.UI", true);
            object handler = Activator.CreateInstance(handlerType, true);
            // SaveResourceWidth is non-public and takes the width as a double, here 12.5.
            handlerType.GetMethod("SaveResourceWidth", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { 12.5 });

            // Sorted by setting name, GanttMORColumnOrders comes before ResHourWidth, so the first
            // row is the seeded one and the second is the saved width.
            rs.DoQuery("SELECT \"U_Settting\", \"U_Value\" FROM \"@DORBEFEN_OUST\" ORDER BY \"U_Settting\"");
            Assert.Equal(2, rs.RecordCount);
            Assert.Equal("GanttMORColumnOrders 2,0,5", string.Format("{0} {1}", rs.Fields.Item(0).Value, rs.Fields.Item(1).Value));
            rs.MoveNext();
            // The width is saved as its own row under ResHourWidth with value 12.5, next to the
            // seeded row rather than replacing it.
            Assert.Equal("ResHourWidth 12.5", string.Format("{0} {1}", rs.Fields.Item(0).Value, rs.Fields.Item(1).Value));
        }
    }
}
