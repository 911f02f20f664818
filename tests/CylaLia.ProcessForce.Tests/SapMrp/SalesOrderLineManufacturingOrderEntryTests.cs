// The sales order's right-click entry "manufacturing order for the line" (morCrtId, SalesOrderContextMenuEventHandler.MenuEvents):
// it makes an order for the line's item from its bill, schedules it through the one-order ScheduleManager.Schedule
// (forward, as its caller asks, though the order's method is backward) and opens it on the manufacturing order screen.
using System;
using System.Linq;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class SalesOrderLineManufacturingOrderEntryTests
    {
        [Fact]
        public void TheLinesEntryOpensTheLinesOrderScheduledForwardFromItsStart()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_sapmrp_line", new[] { "ORDR", "RDR1", "OADP", "OCRD" },
                "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "BillOfMaterials", "Routings", "ItemDetails", "Calendars");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OCRD\" (\"CardCode\") VALUES ('C1')",
                    "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_DflSchMtd\" = 'B'",
                    "INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"CardCode\", \"DocStatus\") VALUES (5, 15, 'C1', 'O')",
                    "INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\", \"InvQty\", \"WhsCode\", \"ShipDate\", \"U_Revision\", \"U_DelTime\", \"U_RecDate\", \"U_RecTime\") " +
                        "VALUES (5, 0, 'FG', 3, 3, '01', '2030-03-20', 'code00', 1000, '2030-03-10', 800)",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-FG', 'B-FG', 'FG', 'code00', 1)",
                    "INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_IsDefault\") VALUES ('B-FG', 1, 'R1', 'Y')",
                    "INSERT INTO \"@DORBEFEN_BOM12\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprSequence\") VALUES ('B-FG', 1, 'R1', 1, 10)",
                    // one hour's setup and two hours' run on a press without a calendar (it works all day)
                    "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_RscCode\", \"U_NrOfResources\", \"U_SetupRate\", \"U_SetupTime\", \"U_RunRate\", \"U_RunTime\") " +
                        "VALUES ('B-FG', 1, 'R1', 1, 'PRESS', 1, 'FH', 1, 'FH', 2)",
                })
                    rs.DoQuery(sql);

                // The saved order on the client's screen; the user picks the entry from the right click on its line.
                var user = new ClientUser();
                Gui.Application application = user.Application;
                Gui.Form form = application.OpenForm(Gui.BoFormObjectEnum.fo_Order, "", "5");
                user.Do("rclick", form.UniqueID, "38", "1", "1");
                user.Do("menu", "morCrtId", form.UniqueID);

                Gui.Form order = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_ManufacOrd");
                Gui.DBDataSource header = order.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                Gui.DBDataSource line = order.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
                Func<Gui.DBDataSource, string, string, DateTime> at = (source, date, time) =>
                    DateTime.ParseExact(source.GetValue(date, 0).Trim(), "yyyyMMdd", null).AddMinutes(int.Parse(source.GetValue(time, 0).Trim()) / 100 * 60 + int.Parse(source.GetValue(time, 0).Trim()) % 100);
                DateTime start = at(header, "U_PlannedStartDate", "U_PlannedStartTime");
                Assert.Equal("FG", header.GetValue("U_ItemCode", 0).Trim());
                Assert.Equal(start, at(line, "U_SetupStartDate", "U_SetupStartTime"));
                Assert.Equal(start.AddHours(1), at(line, "U_RunStartDate", "U_RunStartTime"));
                // forward from the start, not back from the planned end the entry took from the delivery
                Assert.Equal(start.AddHours(3), at(header, "U_PlannedEndDate", "U_PlannedEndTime"));
                Assert.True(start < new DateTime(2030, 1, 1));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
