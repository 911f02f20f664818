/*
 * Checks the Gantt chart handler's answer to a request for alternatives of one resource
 * allocation. The test writes one resource master row and five routing-operation lines into a
 * fresh database, using AddLine and Run. It then loads GanttChartEventHandler from the UI assembly
 * by name, calls its public GetAlternativeResources with a request dictionary and inspects the
 * single line it returns. All inserts go through Run, each on its own recordset, and must finish
 * before the handler is invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Exchange = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// The Gantt chart screen's handler answers the chart's request for alternatives of a resource
    /// allocation: the other machines of the bill of materials' routing operation, with their rates,
    /// times and cycles, the tool tied to each, and without the allocation's own resource, the ones
    /// the chart excludes and the labour lines.
    /// </summary>
    public class GanttAlternativeResourcesTests
    {
        [Fact]
        public void OtherMachinesOfTheRoutingOperationAreTheAlternatives()
        {
            FreshDatabase.Make("sbo_test_gantt_alt", "BillOfMaterials", "Resources");
            // Only GT-M2 gets a resource master row, so Second saw can only come from this row
            // when the handler fills the alternative's ResourceName.
            Run("INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\") VALUES (@p0, @p0, @p0, @p1)", "GT-M2", "Second saw");
            AddLine(1, "GT-M1", "M", "", "N", 0, 1, "FM", 5, "FM", 0, "FM", 10, "FM", 0);
            AddLine(2, "GT-M2", "M", "", "Y", 4, 2, "FM", 5, "FH", 1, "PPH", 30, "HPP", 0.5);
            // A tool line whose U_MachineCode is GT-M2; the test expects it as that machine's
            // RelatedTooool, not as an alternative of its own.
            AddLine(3, "GT-T1", "T", "GT-M2", "N", 0, 1, "FM", 0, "FM", 0, "FM", 0, "FM", 0);
            // A labour line (type L), which must stay out of the answer.
            AddLine(4, "GT-L1", "L", "", "N", 0, 1, "FM", 0, "FM", 0, "FM", 0, "FM", 0);
            // GT-M3 is a machine on the same operation but is listed under notAlt1 in the request,
            // so it must be dropped.
            AddLine(5, "GT-M3", "M", "", "N", 0, 1, "FM", 0, "FM", 0, "FM", 0, "FM", 0);

            // Passing true makes Type.GetType throw at once if the UI assembly or type can't be
            // loaded, instead of returning null.
            Type handlerType = Type.GetType("CylaLia.ProcessForce.UI.Events.Custom.GanttChart.GanttChartEventHandler, CylaLia.ProcessForce.UI", true);
            // Passing true lets Activator use a non-public parameterless constructor.
            object handler = Activator.CreateInstance(handlerType, true);
            var request = new Dictionary<string, object>
            {
                { "U_BomCode", "GT-BOM" }, { "U_RevCode", "R1" }, { "U_RtgOprCode", "10" }, { "U_RtgCode", "RT1" },
                { "U_OprCode", "OP1" }, { "U_RscCode", "GT-M1" }, { "U_RscType", "M" }, { "TakeTools", false },
                { "notAlt1", "GT-M3" },
            };
            // The result is cast to the exchange list of ManufacturingOrderResources that the
            // chart consumes.
            var alternatives = (List<Exchange.ManufacturingOrderResources>)handlerType.GetMethod("GetAlternativeResources").Invoke(handler, new object[] { request });

            // Exactly one of the five lines may survive: GT-M1 is the allocation itself, GT-T1 a
            // tool, GT-L1 labour and GT-M3 excluded.
            var alternative = Assert.Single(alternatives);
            Assert.Equal("GT-M2", alternative.ResourceCode);
            Assert.Equal("Second saw", alternative.ResourceName);
            Assert.Equal("GT-BOM", alternative.BOMCode);
            Assert.Equal(2, alternative.BOMRscLineNum);
            Assert.Equal(Exchange.ResourceType.Machine, alternative.RscType);
            Assert.True(alternative.HasCycles);
            Assert.Equal(4d, alternative.CycleCapacity);
            Assert.Equal(2, alternative.NumberOfResources);
            // FM, FH, PPH and HPP map to fixed minutes, fixed hours, pieces per hour and hours per
            // piece.
            Assert.Equal(Exchange.RateType.FixedMinutes, alternative.QueueRateType);
            Assert.Equal(Exchange.RateType.FixedHours, alternative.SetupRateType);
            Assert.Equal(Exchange.RateType.PiecesPerHour, alternative.RunRateType);
            Assert.Equal(Exchange.RateType.HoursPerPiece, alternative.StockRateType);
            Assert.Equal(30d, alternative.RunValue);
            Assert.Equal(0.5d, alternative.StockValue);
            Assert.Equal("GT-T1", alternative.RelatedTooool);
        }

        static void AddLine(int line, string rscCode, string rscType, string machineCode, string hasCycles, double cycleCap, int resources,
            string queueRate, double queueTime, string setupRate, double setupTime, string runRate, double runTime, string stockRate, double stockTime)
        {
            Run("INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_BomCode\", \"U_RevCode\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", " +
                "\"U_RscCode\", \"U_RscType\", \"U_MachineCode\", \"U_HasCycles\", \"U_CycleCap\", \"U_NrOfResources\", \"U_QueueRate\", \"U_QueueTime\", " +
                "\"U_SetupRate\", \"U_SetupTime\", \"U_RunRate\", \"U_RunTime\", \"U_StockRate\", \"U_StockTime\") VALUES " +
                "('GT-BOM', @p0, @p0, 'GT-BOM', 'R1', 'RT1', 10, 'OP1', @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)",
                line, rscCode, rscType, machineCode, hasCycles, (decimal)cycleCap, resources, queueRate, (decimal)queueTime,
                setupRate, (decimal)setupTime, runRate, (decimal)runTime, stockRate, (decimal)stockTime);
        }

        static void Run(string sql, params object[] values)
        {
            using (var rs = new CTRecordset(string.Empty))
                rs.DoQuery(sql, values);
        }
    }
}
