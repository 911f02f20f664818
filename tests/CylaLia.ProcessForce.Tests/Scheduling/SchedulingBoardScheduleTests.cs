/*
 * Makes a press calendar of Mondays 8:00-16:00 and a released, forward-scheduled order of two
 * operations on the press, then opens the board, ticks the order, sets its start to Monday 4
 * January 2027 at 8:00 and presses Reschedule (item 11) and then Ok. The saved resource lines and
 * the order header are then read straight from the database and compared with times worked out
 * from the calendar. OpenBoard connects to the UI, registers the handlers and goes from the
 * criteria form through the selector, whose first row it ticks, to the board.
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
    /// The scheduling board's Reschedule button (MORScheduleResultsEventHandler.ItemPressed, .FillAndReschedule; the API's
    /// ScheduleManager.Schedule): the ticked order's operations are placed one after the other from
    /// its planned start, each resource line's setup and run on its resource's calendar; OK saves them.
    /// </summary>
    public class SchedulingBoardScheduleTests
    {
        [Fact]
        public void RescheduleAndOkWriteTheOrdersDatesFromTheCalendar()
        {
            FreshDatabase.Make("sbo_test_scheduling_board2", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "Calendars");
            var calendar = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
            calendar.U_ResourceCode = "PRESS";
            calendar.WorkingHours.U_Day = "MON";
            calendar.WorkingHours.U_FromTime = new DateTime(2000, 1, 1, 8, 0, 0);
            calendar.WorkingHours.U_ToTime = new DateTime(2000, 1, 1, 16, 0, 0);
            Assert.True(calendar.Add() == 0, calendar.ErrorDescription);

            // operation 10 takes 1 hour's setup and 1 hour a piece for
            // two pieces, operation 20 six hours, on the press that works Mondays 8:00-16:00
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = "SCHED-1";
            order.U_Quantity = 2;
            order.U_Status = ManufacturingOrderStatus.Released;
            // Forward scheduling places operations from the start given on the board.
            order.U_SchedulingMtd = PF_MORSchedulingMthd.Forward;
            order.U_RequiredDate = new DateTime(2027, 1, 15);
            // One line object serves both operations; for operation 2 both child collections get a
            // new row first, so operation 1's values stay on the first rows.
            var line = (ManufacturingOrderRoutingOperationResources)order.RoutingOperationResources;
            for (int operation = 1; operation <= 2; operation++)
            {
                if (operation == 2)
                {
                    order.RoutingOperations.Add();
                    ((IUDOChildBean)line).Add();
                }
                order.RoutingOperations.U_RtgOprCode = operation;
                order.RoutingOperations.U_OprSequence = operation * 10;
                line.U_RtgOprCode = operation;
                line.U_RscCode = "PRESS";
                line.U_RscType = ResourceType.Machine;
                line.U_NrOfResources = 1;
                line.U_Qty = 2;
                line.U_SetupRate = RateType.FixedHours;
                // Operation 10 takes 1 hour's setup plus 1 hour a piece for 2 pieces, so 8:00-9:00
                // and 9:00-11:00; operation 20 has no setup and a fixed 6 hours.
                line.U_SetupTime = operation == 1 ? 1 : 0;
                line.U_RunRate = operation == 1 ? RateType.HoursPerPiece : RateType.FixedHours;
                line.U_RunTime = operation == 1 ? 1 : 6;
            }
            Assert.Equal(0, order.Add());

            Gui.Form board = OpenBoard();
            // Create = Y ticks the board's only row for rescheduling.
            board.DataSources.DataTables.Item("Data").SetValue("Create", 0, "Y");
            // the row's scheduling date and time: the order starts Monday 4 January 2027 at 8:00
            board.DataSources.DataTables.Item("Data").SetValue("SchDate", 0, "20270104");
            board.DataSources.DataTables.Item("Data").SetValue("SchTime", 0, "08:00");
            board.Items.Item("11").Click();
            // The database is read only after Ok.
            board.Items.Item("Ok").Click();

            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Times come back as HHmm integers, so 8:00 is 800; ordering by operation code puts
            // operation 1 first.
            rs.DoQuery("SELECT \"U_RtgOprCode\", \"U_SetupStartTime\", \"U_RunStartTime\", \"U_RunEndDate\", \"U_RunEndTime\" FROM \"@DORBEFEN_MOR16\" ORDER BY \"U_RtgOprCode\"");
            var lines = new System.Collections.Generic.List<string>();
            for (; !rs.EoF; rs.MoveNext())
                lines.Add(string.Format("{0} {1}-{2}-{3:yyyy-MM-dd} {4}", rs.Fields.Item(0).Value, rs.Fields.Item(1).Value, rs.Fields.Item(2).Value, rs.Fields.Item(3).Value, rs.Fields.Item(4).Value));
            // operation 20 runs 11:00-16:00 and the next Monday 8:00-9:00
            Assert.Equal(new[] { "1 800-900-2027-01-04 1100", "2 1100-1100-2027-01-11 900" }, lines);
            // The fresh database holds one order, so no filter is needed; its planned end matches
            // operation 20's end.
            rs.DoQuery("SELECT \"U_PlannedEndDate\", \"U_PlannedEndTime\" FROM \"@DORBEFEN_OMOR\"");
            Assert.Equal(new DateTime(2027, 1, 11), Convert.ToDateTime(rs.Fields.Item(0).Value));
            Assert.Equal(900, Convert.ToInt32(rs.Fields.Item(1).Value));
        }

        /// <summary>
        /// Connects, registers the handlers and returns the board opened from the first ticked
        /// selector row.
        /// </summary>
        private static Gui.Form OpenBoard()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            criteria.DataSources.UserDataSources.Item("released").ValueEx = "Y";
            criteria.Items.Item("ok").Click();
            Gui.Form selector = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSS");
            selector.DataSources.DataTables.Item("morDT").SetValue("Close", 0, "Y");
            Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            actions.GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { selector, selector.Items.Item("11"), "SB" });
            return application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
        }
    }
}
