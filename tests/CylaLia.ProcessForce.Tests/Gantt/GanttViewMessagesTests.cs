/*
 * Sends messages to GanttXControlEventHandler the way the event server would, through Call, which
 * loads the handler from the UI assembly by name. Each test builds a fresh database and seeds it
 * through the API or SQL. It then connects the UI application and calls either MessageRecived for
 * one-way messages or ResponseMessageRecived for requests that expect an answer. For answered
 * requests the handler fills the third argument, and Call hands it back so the test can
 * deserialize its ResponseObject.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.PipeEvents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Exchange = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// The Gantt view's messages to the add-on's event server (GanttXControlEventHandler, which the
    /// program hands the server's messages): a resource's sort settings are saved on the resource,
    /// and a request for alternatives is answered with the bill of materials' lines of the routing
    /// operation, their rates and times.
    /// </summary>
    public class GanttViewMessagesTests
    {
        [Fact]
        public void ResourceSortSettingsFromTheViewAreSavedOnTheResource()
        {
            FreshDatabase.Make("sbo_test_gantt_sort", "Resources");
            var resource = (IResource)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource);
            resource.U_RscCode = "PRESS";
            resource.U_RscName = "Press";
            Assert.True(resource.Add() == 0, ((UDOBean)resource).ErrorDescription);
            // The connection is made after the resource is stored and before the message is handed
            // to the handler.
            Connect();

            // MessageRecived takes a sender, null here, and the message. SaveRscSort carries the
            // resource code in RscCode and the sort text in Body.
            Call("MessageRecived", null, new Message
            {
                EventSender = "GanttXControl",
                EventType = "SaveRscSort",
                Parameters = new Dictionary<string, object> { { "RscCode", "PRESS" }, { "Body", "U_Priority DESC" }, { "FormUID", "GanttForm" } },
            });

            // The Body text must be stored unchanged in U_GSort of the resource's @DORBEFEN_ORSC
            // row.
            Assert.Equal("U_Priority DESC", QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_ORSC", "U_GSort", "U_RscCode", "PRESS"));
        }

        [Fact]
        public void AlternativesRequestIsAnsweredWithTheOperationsBomLines()
        {
            FreshDatabase.Make("sbo_test_gantt_alt2", "BillOfMaterials");
            // One BOM16 line whose rate codes FM, FS, SPP and HPP are checked below as fixed
            // minutes, fixed seconds, seconds per piece and hours per piece.
            using (var rs = new CTRecordset(string.Empty))
                rs.DoQuery("INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_BomCode\", \"U_RevCode\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", " +
                    "\"U_RscCode\", \"U_RscType\", \"U_HasCycles\", \"U_CycleCap\", \"U_NrOfResources\", \"U_QueueRate\", \"U_QueueTime\", \"U_SetupRate\", \"U_SetupTime\", " +
                    "\"U_RunRate\", \"U_RunTime\", \"U_StockRate\", \"U_StockTime\") VALUES " +
                    "('GT-BOM', 1, 1, 'GT-BOM', 'R1', 'RT1', 10, 'OP1', 'GT-M2', 'M', 'Y', 4, 2, 'FM', 5, 'FS', 30, 'SPP', 12, 'HPP', 0.5)");
            Connect();

            // ResponseMessageRecived gets a sender, the message and a response slot, and index 2
            // is that slot after the call. AtlRes names the routing operation with no resource to
            // exclude, so the only line should come back.
            var response = (Response)Call("ResponseMessageRecived", null, new Message
            {
                EventSender = "GanttXControl",
                EventType = "AtlRes",
                Parameters = new Dictionary<string, object>
                {
                    { "U_BomCode", "GT-BOM" }, { "U_RevCode", "R1" }, { "U_RtgOprCode", "10" }, { "U_RtgCode", "RT1" }, { "U_OprCode", "OP1" }, { "FormUID", "GanttForm" },
                },
            }, null)[2];

            // The response object is a serialized SchedulingDataPackage whose AlternativeResources
            // carry the lines.
            var alternative = Assert.Single(Exchange.SchedulingDataPackage.Deserialize(response.ResponseObject).AlternativeResources);
            Assert.True(alternative.HasCycles);
            Assert.Equal(2, alternative.NumberOfResources);
            Assert.Equal(Exchange.RateType.FixedMinutes, alternative.QueueRateType);
            Assert.Equal(Exchange.RateType.FixedSeconds, alternative.SetupRateType);
            Assert.Equal(Exchange.RateType.SecondsPerPiece, alternative.RunRateType);
            Assert.Equal(Exchange.RateType.HoursPerPiece, alternative.StockRateType);
            Assert.Equal(12d, alternative.RunValue);
        }

        [Fact]
        public void ResourceLoadRequestIsAnsweredWithTheOrdersMinutesInThePeriod()
        {
            FreshDatabase.Make("sbo_test_gantt_load", "ManufacturingOrder");
            // order 5 takes the press Monday 4 January 2027 8:00-11:00, order 6 the drill
            using (var rs = new CTRecordset(string.Empty))
                rs.DoQuery("INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RscCode\", \"U_Active\", \"U_SetupStartDate\", \"U_SetupStartTime\", " +
                    "\"U_RunEndDate\", \"U_RunEndTime\") VALUES (5, 1, 1, 'PRESS', 'Y', @p0, 800, @p0, 1100), (6, 1, 1, 'DRILL', 'Y', @p0, 800, @p0, 1100)", new DateTime(2027, 1, 4));
            Connect();

            // GetRscData asks for PRESS's load from 9:00 until midnight that day.
            var response = (Response)Call("ResponseMessageRecived", null, new Message
            {
                EventSender = "GanttXControl",
                EventType = "GetRscData",
                Parameters = new Dictionary<string, object>
                {
                    { "StartDate", "01/04/2027 09:00:00" }, { "EndDate", "01/05/2027 00:00:00" }, { "RscCode", "PRESS" }, { "FormUID", "GanttForm" },
                },
            }, null)[2];

            // The answer is a serialized AvalibilityDataPackage whose Data list holds the orders
            // found.
            var load = Exchange.AvalibilityDataPackage.Deserialize(response.ResponseObject);
            var order = Assert.Single(load.Data);
            Assert.Equal(5, order.DocEntry);
            // Order 5 runs 8:00 to 11:00, and the window starts at 9:00, so only 9:00 to 11:00,
            // 120 minutes, counts. Order 6 uses the drill and stays out.
            Assert.Equal(120, order.Minutes);
        }

        /// <summary>
        /// Connects to the running UI client and stores its application in ConnectionHolder for the
        /// handler.
        /// </summary>
        private static void Connect()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
        }

        // the handler (internal to the program) called as the event server calls it; answers the arguments after the call
        private static object[] Call(string method, params object[] arguments)
        {
            Type handlerType = Type.GetType("CylaLia.ProcessForce.UI.Events.Custom.GanttChart.GanttXControlEventHandler, CylaLia.ProcessForce.UI", true);
            // A new handler is created for each call, with a non-public constructor allowed.
            // Invoke writes ref and out parameters back into the arguments array, so returning the
            // array lets callers read the filled response slot.
            handlerType.GetMethod(method).Invoke(Activator.CreateInstance(handlerType, true), arguments);
            return arguments;
        }
    }
}
