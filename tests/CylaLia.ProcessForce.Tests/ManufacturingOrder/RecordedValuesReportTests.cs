// The manufacturing order's operation recorded values report (form type DORBEFEN_MorOpRvRpt, its form XML),
// opened from its menu entry (DORBEFEN_MOROpRecRep) behind the licence check, as the order screen's context
// menu opens it once it has set the order and the routing operation: the operation's properties with the
// values recorded for them; an order whose operation has no properties leaves the grid empty.
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Fills an order with properties and recorded checks, points the report's static fields at an
    /// order and an operation, loads the report by its menu entry, and reads the grid's data table.
    /// </summary>
    public class RecordedValuesReportTests
    {
        /// <summary>
        /// The FreshDatabase call and the direct Npgsql connection both use this name, so they
        /// always hit the same database.
        /// </summary>
        const string Database = "sbo_test_mo_recval";

        [Fact]
        public void TheOperationsPropertiesShowWithTheValuesRecordedForThem()
        {
            FreshDatabase.Make(Database, "ManufacturingOrder", "OperationCheckList");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                // Order 1 has TEMP and HUMID on routing operation 10 and WEIGHT on 20; checks were
                // recorded for TEMP (190 by employee 7) and WEIGHT; order 2 has no properties.
                using (var fill = new NpgsqlCommand(@"
                    INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"") VALUES (1, 1, 'RV-BREAD'), (2, 2, 'RV-CAKE');
                    INSERT INTO ""@DORBEFEN_MOR13"" (""DocEntry"", ""LineId"", ""U_RtgOprCode"", ""U_PrpCode"", ""U_PrpConType"", ""U_PrpConValue"", ""U_PrpConValueTo"")
                        VALUES (1, 1, 10, 'TEMP', 'BT', 180, 200), (1, 2, 10, 'HUMID', 'LE', 60, 0), (1, 3, 20, 'WEIGHT', 'EQ', 500, 0);
                    INSERT INTO ""@DORBEFEN_OOCH"" (""Code"", ""Name"", ""U_MorEntry"", ""U_RtgOprCode"", ""U_PrpCode"", ""U_Checked"", ""U_Value"", ""U_EmplID"")
                        VALUES ('1', '1', 1, 10, 'TEMP', 'Y', 190, 7), ('2', '2', 1, 20, 'WEIGHT', 'Y', 505, 7);
                    INSERT INTO ""OHEM"" (""empID"", ""firstName"", ""lastName"") VALUES (7, 'Anna', 'Berg')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The report type is reached by its full name, so that its non-public static fields
            // can be set.
            System.Type report = ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue.MOROperationRecordedValueReport");

            // DocEntry and RtgOprCode must be set before the form loads, because the grid is
            // filled at load from these values.
            report.GetField("DocEntry", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
            report.GetField("RtgOprCode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 10);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MOROpRecRep").LoadForm();

            Gui.Grid grid = (Gui.Grid)form.Items.Item("Rpt").Specific;
            // The condition type column shows the descriptions of its combo values rather than
            // their codes.
            Assert.Equal(Gui.BoComboDisplayType.cdt_Description, ((Gui.ComboBoxColumn)grid.Columns.Item("U_PrpConType")).DisplayType);
            Gui.DataTable data = grid.DataTable;
            // Only operation 10's two properties appear, and WEIGHT on operation 20 is left out.
            // TEMP is joined to its check and to employee 7's first and last name; HUMID has no
            // check, so its checked, value, employee and name fields come back empty or 0.
            Assert.Equal(new[] { "TEMP|BT|180|200|Y|190|7|Anna Berg", "HUMID|LE|60|0||0|0|" },
                Enumerable.Range(0, data.Rows.Count).Select(i => string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}",
                    data.GetValue("U_PrpCode", i), data.GetValue("U_PrpConType", i), data.GetValue("U_PrpConValue", i),
                    data.GetValue("U_PrpConValueTo", i), data.GetValue("U_Checked", i), data.GetValue("U_Value", i),
                    data.GetValue("U_EmplID", i), data.GetValue("Name", i))).ToArray());

            // Order 2 with operation 10 still set has no matching properties, so a freshly loaded
            // report shows an empty grid.
            report.GetField("DocEntry", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 2);
            Gui.Form empty = FormDispatcher.Dispatch("DORBEFEN_MOROpRecRep").LoadForm();
            Assert.Equal(0, ((Gui.Grid)empty.Items.Item("Rpt").Specific).DataTable.Rows.Count);
        }
    }
}
