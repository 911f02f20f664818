/*
 * Builds a fresh database with two resources, PRESS and DIE, each with a calendar working Mondays
 * 8:00-16:00, adds a released and a scheduled order on the press, opens the scheduling board and
 * reads its RscLoad table after period choices. AddOrder writes each order's press line times on 4
 * January 2027 and, for the released order only, adds an operation with a second, undated line for
 * the die. OpenBoard connects to the UI, registers the handlers and walks from the criteria form
 * through the selector to the board. Call runs non-public static SAPbouiCOM.UserActions methods by
 * reflection, with the form put first among the arguments.
 */
using System;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The scheduling board's load report (LoadReportModel, refreshed by the period choice of
    /// MORScheduleResultsEventHandler.OnComboSelectAfter, made by the load tab of .4.2): a resource's time taken per day by the board's orders and,
    /// when asked, by the other orders in the database, against its working time from its calendar.
    /// </summary>
    public class SchedulingBoardLoadReportTests
    {
        [Fact]
        public void ThePeriodChoiceShowsAResourcesLoadAgainstItsCalendar()
        {
            FreshDatabase.Make("sbo_test_scheduling_report", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "Calendars");
            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Resource rows are inserted straight into the table, PRESS under code 1 and DIE under
            // code 2, both with U_Infinite 'N'.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\", \"U_RscType\", \"U_Infinite\") VALUES ('1', '1', 'PRESS', 'Press', 'M', 'N'), ('2', '2', 'DIE', 'Die', 'T', 'N')");
            foreach (string resource in new[] { "PRESS", "DIE" })
            {
                // One calendar per resource, each with a single Monday row of 8:00-16:00, which
                // gives the 8:0 on the right of every expected Monday cell.
                var calendar = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                calendar.U_ResourceCode = resource;
                calendar.WorkingHours.U_Day = "MON";
                calendar.WorkingHours.U_FromTime = new DateTime(2000, 1, 1, 8, 0, 0);
                calendar.WorkingHours.U_ToTime = new DateTime(2000, 1, 1, 16, 0, 0);
                // The API's error text is the assertion message, so a failed save shows why.
                Assert.True(calendar.Add() == 0, calendar.ErrorDescription);
            }
            // Monday 4 January 2027: the board's (released) order takes the press 8:00-12:00, a scheduled one 13:00-15:00.
            AddOrder("LOAD-1", ManufacturingOrderStatus.Released, 8, 9, 12);
            // Zero setup (13 to 13) and two hours' run (13:00-15:00), on the press only, with no
            // die line.
            AddOrder("LOAD-2", ManufacturingOrderStatus.Scheduled, 13, 13, 15);
            // One ticked selector row puts one order on the board; the scheduled order counts only
            // once scheduled orders are included.
            Gui.Form board = OpenBoard(1);
            // the board's load tab makes the load report (MORScheduleResultsEventHandler.ItemPressed)
            board.Items.Item("rscLoadTab").Click();
            // This reference is read again after each later period choice, so its rows are
            // expected to be rebuilt in place.
            Gui.DataTable load = board.DataSources.DataTables.Item("RscLoad");

            // Period 0 gives day columns named dd-MM-yyyy, each cell reading used / available as
            // hours:minutes; LOAD-1 uses 8:00-9:00 setup plus 9:00-12:00 run, 4 of 8 hours.
            Call(board, "Set", board.Items.Item("perioCbx"), "0");
            // Rows are found by resource code, so the test does not depend on row order.
            int row = Enumerable.Range(0, load.Rows.Count).First(r => (string)load.GetValue("RscCode", r) == "PRESS");
            Assert.Equal("4:0 / 8:0", load.GetValue("04-01-2027", row));
            // the die, a tool, is placed from its operation's start (14:00) on its calendar: 1 hour's
            // setup and 3 hours' run take Monday till 16:00 and the next Monday till 10:00
            row = Enumerable.Range(0, load.Rows.Count).First(r => (string)load.GetValue("RscCode", r) == "DIE");
            // Setup 14:00-15:00 plus run 15:00-16:00 is 2 hours on the 4th; the 2 run hours left
            // fill 8:00-10:00 on the 11th.
            Assert.Equal("2:0 / 8:0", load.GetValue("04-01-2027", row));
            Assert.Equal("2:0 / 8:0", load.GetValue("11-01-2027", row));

            // The flag goes straight into the data source; choosing period 1 and then 0 makes the
            // handler rebuild the report even though 0 was already chosen.
            board.DataSources.UserDataSources.Item("inclSch").ValueEx = "Y";
            Call(board, "Set", board.Items.Item("perioCbx"), "1");
            Call(board, "Set", board.Items.Item("perioCbx"), "0");
            row = Enumerable.Range(0, load.Rows.Count).First(r => (string)load.GetValue("RscCode", r) == "PRESS");
            // LOAD-1's 4 hours plus LOAD-2's 2 hours (13:00-15:00) make 6 of the 8 working hours.
            Assert.Equal("6:0 / 8:0", load.GetValue("04-01-2027", row));
        }

        /// <summary>
        /// All hours fall on 4 January 2027: setup runs from setupFrom to runFrom and run from
        /// runFrom to runTo, so 8, 9, 12 give 8:00-9:00 setup and 9:00-12:00 run.
        /// </summary>
        private static void AddOrder(string itemCode, ManufacturingOrderStatus status, int setupFrom, int runFrom, int runTo)
        {
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = itemCode;
            order.U_Revision = "code00";
            order.U_Quantity = 2;
            order.U_Status = status;
            var line = order.RoutingOperationResources;
            line.U_RscCode = "PRESS";
            line.U_RscType = ResourceType.Machine;
            line.U_NrOfResources = 1;
            DateTime day = new DateTime(2027, 1, 4);
            // All four dates are the same day; the hours come only from the times below.
            line.U_SetupStartDate = line.U_SetupEndDate = line.U_RunStartDate = line.U_RunEndDate = day;
            line.U_SetupStartTime = day.AddHours(setupFrom);
            line.U_SetupEndTime = line.U_RunStartTime = day.AddHours(runFrom);
            line.U_RunEndTime = day.AddHours(runTo);
            // Only the released order gets operation 1, starting 14:00, and the die line placed
            // from that start.
            if (status == ManufacturingOrderStatus.Released)
            {
                order.RoutingOperations.U_RtgOprCode = 1;
                order.RoutingOperations.U_OperStartDate = day;
                order.RoutingOperations.U_OperStartTime = day.AddHours(14);
                line.U_RtgOprCode = 1;
                // After Add the same line object is filled again, now as the die line.
                line.Add();
                var die = (ManufacturingOrderRoutingOperationResources)line;
                die.U_RtgOprCode = 1;
                die.U_RscCode = "DIE";
                die.U_RscType = ResourceType.Tool;
                die.U_NrOfResources = 1;
                die.U_Qty = 2;
                // Fixed hours make the die take 1 hour's setup and 3 hours' run whatever the
                // quantity of 2.
                die.U_SetupRate = RateType.FixedHours;
                die.U_SetupTime = 1;
                die.U_RunRate = RateType.FixedHours;
                die.U_RunTime = 3;
            }
            // Add returns 0 on success.
            Assert.Equal(0, order.Add());
        }

        /// <summary>
        /// Ticks the Close column of the selector's first rows, as many as orders, then sets item
        /// 11 to SB, which opens the board returned here.
        /// </summary>
        private static Gui.Form OpenBoard(int orders)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // Other code reads the application from ConnectionHolder, so it is set before the
            // assembly is loaded and the handlers registered.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The criteria form asks for released orders; its ok button opens the selector.
            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            criteria.DataSources.UserDataSources.Item("released").ValueEx = "Y";
            criteria.Items.Item("ok").Click();
            // Last picks the most recently opened form of that type.
            Gui.Form selector = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSS");
            for (int i = 0; i < orders; i++)
                selector.DataSources.DataTables.Item("morDT").SetValue("Close", i, "Y");
            Call(selector, "Set", selector.Items.Item("11"), "SB");
            return application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
        }

        private static void Call(Gui.Form form, string action, params object[] args)
        {
            // The type lookup throws if absent; a method of that name must exist, or Invoke is
            // reached on null.
            Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            actions.GetMethod(action, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form }.Concat(args).ToArray());
        }
    }
}
