/*
 * Drives the bill of materials technology screen through the UI library's non-public command
 * runner and checks what its choose-from-list handlers, row presses and cell checks put into the
 * screen's data sources and into the database. Each test seeds its own Postgres database with raw
 * SQL through Insert, calls Start, loads the form, and then hands the runner an action name
 * ("set", "choose", "press", "cell") with a list of string arguments. Start always comes before
 * the form is loaded, and Insert and Start are shared with the routing defaults tests. The company
 * returned by FreshDatabase.Make is disconnected in a finally block, so it is released even when
 * an assert fails.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials technology screen (menu DORBEFEN_81) behind the licence check, each on a database of
    /// its own: what is chosen in its routings matrix (choose-from-list RtgCflC), its operations grid (OprCflC,
    /// OprCflPrcl) and its resources grid (RscCflC, RscMflC, CFL_Project) is written by the screen's choose-from-list handler.
    /// </summary>
    public class BillOfMaterialsTechnologyRoutingChoiceTests
    {
        [Fact]
        public void ARoutingChosenFromTheRoutingsListIsSavedWithTheBill()
        {
            // The database name differs in each test, so rows seeded for one test never meet
            // another test's checks.
            const string database = "sbo_test_bomt_rtgcfl";
            // FreshDatabase.Make takes the database name and the module names whose tables the
            // test touches, and returns the company that the finally block disconnects.
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Routings");
            try
            {
                // The record's Code '1' is the value that the choose call passes as the chosen
                // entry, while its U_RtgCode 'RTG-CUT' is the value expected on the bill's line.
                Insert(database, @"INSERT INTO ""@DORBEFEN_ORTG"" (""Code"", ""Name"", ""U_RtgCode"", ""U_RtgName"") VALUES ('1', '1', 'RTG-CUT', 'Cutting')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                // Menu 1282 puts the form in add mode, as the screen tests assert, so pressing "1"
                // later saves a new bill rather than finding one.
                application.ActivateMenuItem("1282");
                // "set" takes the form id, the item id and the value; item "7" carries the bill's
                // item code, which the screen tests find saved as U_ItemCode.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-RTG" } });
                var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                // On an empty data source Size is 0, so the new record becomes record 0, and
                // LoadFromDataSource pushes it into the matrix so that a row 1 exists for the
                // choose.
                lines.InsertRecord(lines.Size);
                ((Gui.Matrix)form.Items.Item("Routings").Specific).LoadFromDataSource();

                // "choose" takes form, item, column, row and the chosen record's Code; matrix rows
                // count from 1, so row "1" is record 0, which the next assert reads.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Routings", "rtCodCol", "1", "1" } });
                // Trim drops any padding the data source value carries before comparing.
                Assert.Equal("RTG-CUT", lines.GetValue("U_RtgCode", 0).Trim());
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                // Reads the table back over a separate Npgsql connection, so the check sees what
                // reached the database and not only what the form holds.
                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
                {
                    db.Open();
                    // string_agg skips nulls and joins every other line's code with commas; any
                    // second saved line with a non-null code would add a comma and text and fail
                    // the match.
                    using (var saved = new NpgsqlCommand(@"SELECT string_agg(""U_RtgCode"", ',') FROM ""@DORBEFEN_BOM11""", db))
                        Assert.Equal("RTG-CUT", Convert.ToString(saved.ExecuteScalar()));
                }
            }
            finally
            {
                // Runs even when an assert above throws.
                company.Disconnect();
            }
        }

        /// <summary>A routing chosen brings its operations, resources and their property lines to the bill, shown when its row is pressed.</summary>
        [Fact]
        public void ARoutingChosenBringsItsOperationsResourcesAndPropertyLines()
        {
            const string database = "sbo_test_bomt_rtglines";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Routings", "Operations", "Resources");
            try
            {
                // Seeds one routing with two operations (RtgOprCode 1 and 2), a property line on
                // operation 2, one resource on each operation and a property on operation 2's
                // resource 1. The RTG2 to RTG4 rows carry no operation code, so the OP-WELD
                // expected on the saved property lines must come from matching their RtgOprCode 2
                // to the RTG1 line with RtgOprCode 2.
                Insert(database, @"INSERT INTO ""@DORBEFEN_ORTG"" (""Code"", ""Name"", ""U_RtgCode"", ""U_RtgName"") VALUES ('1', '1', 'RTG-CUT', 'Cutting');
                    INSERT INTO ""@DORBEFEN_RTG1"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_OprSequence"") VALUES ('1', 1, 'RTG-CUT', 1, 'OP-CUT', 10), ('1', 2, 'RTG-CUT', 2, 'OP-WELD', 20);
                    INSERT INTO ""@DORBEFEN_RTG2"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_PrpCode"") VALUES ('1', 1, 'RTG-CUT', 2, 'PRP-HEAT');
                    INSERT INTO ""@DORBEFEN_RTG3"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"", ""U_RunTime"") VALUES ('1', 1, 'RTG-CUT', 1, 1, 'RSC-SAW', 5), ('1', 2, 'RTG-CUT', 2, 1, 'RSC-TORCH', 7);
                    INSERT INTO ""@DORBEFEN_RTG4"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_PrpCode"") VALUES ('1', 1, 'RTG-CUT', 2, 1, 'PRP-GAS')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-RTGL" } });
                var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                lines.InsertRecord(lines.Size);
                ((Gui.Matrix)form.Items.Item("Routings").Specific).LoadFromDataSource();

                // Routing row "1" is chosen with the record Code '1', exactly as in the first
                // test.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Routings", "rtCodCol", "1", "1" } });
                // "press" with the matrix id and a row number, without a column, presses that
                // routing's row; this fills OprGrdDT and OprRscGrdDT for it.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "Routings", "1" } });
                var shown = form.DataSources.DataTables.Item("OprGrdDT");
                // The two grid rows appear in the seeded order, OP-CUT (sequence 10) before
                // OP-WELD (sequence 20).
                Assert.Equal("OP-CUT,OP-WELD", shown.GetValue("U_OprCode", 0) + "," + shown.GetValue("U_OprCode", 1));
                // Resource row 0 is RSC-SAW, the resource of operation 1, not RSC-TORCH of
                // operation 2.
                Assert.Equal("RSC-SAW", form.DataSources.DataTables.Item("OprRscGrdDT").GetValue("U_RscCode", 0));
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
                {
                    db.Open();
                    // Each pair holds a query and its expected text; each query joins a line's
                    // columns with spaces and joins the lines with commas, so one mismatch in any
                    // table fails that pair's assert.
                    foreach (var saved in new[]
                    {
                        new[] { @"SELECT string_agg(""U_RtgCode"" || ' ' || ""U_RtgOprCode"" || ' ' || ""U_OprCode"" || ' ' || ""U_OprSequence"", ',' ORDER BY ""U_RtgOprCode"") FROM ""@DORBEFEN_BOM12""", "RTG-CUT 1 OP-CUT 10,RTG-CUT 2 OP-WELD 20" },
                        new[] { @"SELECT string_agg(""U_RtgCode"" || ' ' || ""U_RtgOprCode"" || ' ' || ""U_OprCode"" || ' ' || ""U_PrpCode"", ',') FROM ""@DORBEFEN_BOM13""", "RTG-CUT 2 OP-WELD PRP-HEAT" },
                        new[] { @"SELECT string_agg(""U_RtgCode"" || ' ' || ""U_RtgOprCode"" || ' ' || ""U_OprCode"" || ' ' || ""U_RscCode"" || ' ' || ""U_RunTime""::int, ',' ORDER BY ""U_RtgOprCode"") FROM ""@DORBEFEN_BOM16""", "RTG-CUT 1 OP-CUT RSC-SAW 5,RTG-CUT 2 OP-WELD RSC-TORCH 7" },
                        new[] { @"SELECT string_agg(""U_RtgCode"" || ' ' || ""U_RtgOprCode"" || ' ' || ""U_OprCode"" || ' ' || ""U_RtOpRscCode"" || ' ' || ""U_PrpCode"", ',') FROM ""@DORBEFEN_BOM17""", "RTG-CUT 2 OP-WELD 1 PRP-GAS" },
                    })
                        using (var read = new NpgsqlCommand(saved[0], db))
                            Assert.Equal(saved[1], Convert.ToString(read.ExecuteScalar()));
                }
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>
        /// The bill saved holds its resource lines' time totals (seconds) by their rate units; a per-piece run time for
        /// the batch size (1) shared by the operation's default machines, a labour line's not shared.
        /// </summary>
        [Fact]
        public void TheBillSavedHoldsItsResourcesTimeTotals()
        {
            const string database = "sbo_test_bomt_rsctotals";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Routings", "Operations", "Resources");
            try
            {
                // Seeds one operation, BAKE, with three resources: OVEN1 and OVEN2 are type 'M'
                // with U_IsDefault 'Y', and BAKER is type 'L' with 'N'.
                Insert(database, @"INSERT INTO ""@DORBEFEN_ORTG"" (""Code"", ""Name"", ""U_RtgCode"") VALUES ('RTG', 'RTG', 'RTG');
                    INSERT INTO ""@DORBEFEN_RTG1"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"") VALUES ('RTG', 1, 'RTG', 1, 'BAKE');
                    INSERT INTO ""@DORBEFEN_RTG3"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"", ""U_RscType"", ""U_IsDefault"",
                        ""U_QueueTime"", ""U_QueueRate"", ""U_SetupTime"", ""U_SetupRate"", ""U_RunTime"", ""U_RunRate"", ""U_StockTime"", ""U_StockRate"") VALUES
                    ('RTG', 1, 'RTG', 1, 1, 'OVEN1', 'M', 'Y', 5, 'FM', 1, 'FH', 2, 'MPP', 30, 'FS'), ('RTG', 2, 'RTG', 1, 2, 'OVEN2', 'M', 'Y', 0, 'FM', 0, 'FM', 3, 'PPM', 0, 'FM'),
                    ('RTG', 3, 'RTG', 1, 3, 'BAKER', 'L', 'N', 0, 'FM', 0, 'FM', 4, 'MPP', 0, 'FM')");
                // ClientUser drives the same screen by action names; Open returns the form id that
                // later actions name.
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_81");
                user.Do("menu", "1282", form);
                user.Do("set", form, "7", "BOMT-TOT");
                // The right-click on the routings matrix and then menu 1292 come before the choose
                // on its row 1, in place of the InsertRecord and LoadFromDataSource used by the
                // other tests.
                user.Do("rclick", form, "Routings");
                user.Do("menu", "1292");
                // The chosen value "RTG" is the ORTG Code seeded above.
                user.Do("choose", form, "Routings", "rtCodCol", "1", "RTG");
                user.Do("press", form, "1");

                // Traced from the expected values: OVEN1 queue 5 FM gives 300, setup 1 FH gives
                // 3600 and stock 30 FS gives 30. Its run of 2 MPP gives 120 per piece, halved over
                // the two default machines to 60. OVEN2 at 3 PPM takes 20 per piece, halved to 10.
                // BAKER's 4 MPP gives 240, unshared.
                Assert.Equal("OVEN1 300 3600 60 30 | OVEN2 0 0 10 0 | BAKER 0 0 240 0", ClientUser.Rows(company,
                    @"SELECT ""U_RscCode"", ""U_QueueTotal"", ""U_SetupTotal"", ""U_RunTotal"", ""U_StockTotal"" FROM ""@DORBEFEN_BOM16"" ORDER BY ""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>An operation chosen on a line of the operations grid takes the place of that line's operation.</summary>
        [Fact]
        public void AnOperationChosenOnTheOperationsGridReplacesThatLinesOperation()
        {
            const string database = "sbo_test_bomt_oprcfl";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Routings", "Operations", "Resources");
            try
            {
                // Seeds the operation to choose; its Code '1' is passed as the chosen value.
                Insert(database, @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'OP-WELD', 'Welding')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-OPR" } });
                var routings = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                // One routing line, RTG-CUT, so the grid row below has a routing to belong to.
                routings.InsertRecord(routings.Size);
                routings.SetValue("U_RtgCode", 0, "RTG-CUT");
                ((Gui.Matrix)form.Items.Item("Routings").Specific).LoadFromDataSource();
                // The BOM12 line that the choose is expected to overwrite.
                var operations = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM12");
                operations.InsertRecord(operations.Size);
                operations.SetValue("U_RtgCode", 0, "RTG-CUT");
                // DBDataSource.SetValue takes strings, so the key is "1" here, while the DataTable
                // column below is given the int 1.
                operations.SetValue("U_RtgOprCode", 0, "1");
                operations.SetValue("U_OprCode", 0, "OP-CUT");
                // Grid row 0 mirrors the BOM12 line field for field, so grid row 0 and record 0
                // describe the same operation.
                var shown = form.DataSources.DataTables.Item("OprGrdDT");
                shown.Rows.Add();
                shown.SetValue("U_RtgCode", 0, "RTG-CUT");
                shown.SetValue("U_RtgOprCode", 0, 1);
                shown.SetValue("U_OprCode", 0, "OP-CUT");

                // Grid rows count from 0, unlike matrix rows, so row "0" is the row added above.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprGrd", "U_OprCode", "0", "1" } });

                // Size stays 1: the chosen operation replaces the line's code in place rather than
                // adding a line.
                Assert.Equal(1, operations.Size);
                Assert.Equal("OP-WELD", operations.GetValue("U_OprCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A resource chosen on a line of the operation resources grid takes the place of that line's resource.</summary>
        [Fact]
        public void AResourceChosenOnTheResourcesGridReplacesThatLinesResource()
        {
            const string database = "sbo_test_bomt_rsccfl";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Routings", "Resources");
            try
            {
                // Seeds the resource to choose, with Code '1'.
                Insert(database, @"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"") VALUES ('1', '1', 'RSC-LASER', 'Laser')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-RSC" } });
                var resources = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                // Unlike the operation test, no routing or operation line is set up here; only the
                // BOM16 line and its grid row exist.
                resources.InsertRecord(resources.Size);
                var shown = form.DataSources.DataTables.Item("OprRscGrdDT");
                shown.Rows.Add();
                foreach (var field in new[] { "U_RtgCode", "U_OprCode", "U_RscCode" })
                {
                    // Picks each string field's value: RTG-CUT for the routing, OP-CUT for the
                    // operation and RSC-SAW for the resource being replaced.
                    var value = field == "U_RtgCode" ? "RTG-CUT" : field == "U_OprCode" ? "OP-CUT" : "RSC-SAW";
                    resources.SetValue(field, 0, value);
                    shown.SetValue(field, 0, value);
                }
                // The numeric keys are set the same way on both sides, as the string "1" on the
                // data source and the int 1 in the data table.
                foreach (var field in new[] { "U_LineNum", "U_RtgOprCode", "U_RtgOprRscCode" })
                {
                    resources.SetValue(field, 0, "1");
                    shown.SetValue(field, 0, 1);
                }

                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprRscGrd", "U_RscCode", "0", "1" } });

                // Size stays 1, so the line's resource was replaced in place, not appended.
                Assert.Equal(1, resources.Size);
                Assert.Equal("RSC-LASER", resources.GetValue("U_RscCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A test protocol chosen on a line of the operations grid is saved with that operation.</summary>
        [Fact]
        public void ATestProtocolChosenOnTheOperationsGridIsSavedWithThatOperation()
        {
            const string database = "sbo_test_bomt_prclcfl";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Routings", "QualityControl.TestProtocol");
            try
            {
                // The protocol row names item BOMT-PRCL and operation OP-CUT, the same item set at
                // "7" below and the same operation as grid row 0.
                Insert(database, @"INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_TestPrclCode"", ""U_ItemCode"", ""U_TrsOprCode"") VALUES ('1', '1', 'TP-100', 'BOMT-PRCL', 'OP-CUT')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-PRCL" } });
                var routings = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                routings.InsertRecord(routings.Size);
                routings.SetValue("U_RtgCode", 0, "RTG-CUT");
                ((Gui.Matrix)form.Items.Item("Routings").Specific).LoadFromDataSource();
                var operations = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM12");
                operations.InsertRecord(operations.Size);
                operations.SetValue("U_RtgCode", 0, "RTG-CUT");
                operations.SetValue("U_RtgOprCode", 0, "1");
                operations.SetValue("U_OprCode", 0, "OP-CUT");
                var shown = form.DataSources.DataTables.Item("OprGrdDT");
                shown.Rows.Add();
                shown.SetValue("U_RtgCode", 0, "RTG-CUT");
                shown.SetValue("U_RtgOprCode", 0, 1);
                shown.SetValue("U_OprCode", 0, "OP-CUT");

                // The choose targets the U_TestProtocolNo column of grid row 0, with the
                // protocol's Code '1'.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprGrd", "U_TestProtocolNo", "0", "1" } });
                // Before saving, the protocol number is expected in the grid's data table, which
                // the save then carries to BOM12.
                Assert.Equal("TP-100", shown.GetValue("U_TestProtocolNo", 0));
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
                {
                    db.Open();
                    // The expected "OP-CUT TP-100" means the only saved operation line kept its
                    // operation and gained the protocol.
                    using (var saved = new NpgsqlCommand(@"SELECT string_agg(""U_OprCode"" || ' ' || ""U_TestProtocolNo"", ',') FROM ""@DORBEFEN_BOM12""", db))
                        Assert.Equal("OP-CUT TP-100", Convert.ToString(saved.ExecuteScalar()));
                }
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A machine chosen on a resources line takes that machine's times from the machine's own line.</summary>
        [Fact]
        public void AMachineChosenOnAResourcesLineTakesTheMachinesTimes()
        {
            const string database = "sbo_test_bomt_maccfl";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Resources");
            try
            {
                // The machine's ORSC record holds no times, so any times the chosen line gets
                // cannot come from it.
                Insert(database, @"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_Activity"") VALUES ('1', '1', 'M-PRESS', 'Press', 'A')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                // No menu is activated and no item code is set; the grid is filled on the form as
                // it was loaded.
                var shown = form.DataSources.DataTables.Item("OprRscGrdDT");
                // Rows.Add(2) adds two rows: row 0 is the machine's own line with run time 7.5 and
                // rate "1", and row 1 is another resource with no times.
                shown.Rows.Add(2);
                shown.SetValue("U_RscCode", 0, "M-PRESS");
                shown.SetValue("U_RscType", 0, "M");
                shown.SetValue("U_RunTime", 0, 7.5);
                shown.SetValue("U_RunRate", 0, "1");
                shown.SetValue("U_RscCode", 1, "L-ANNA");

                // Chooses the machine (Code '1', M-PRESS) in the U_MachineCode column of row 1.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprRscGrd", "U_MachineCode", "1", "1" } });

                Assert.Equal("M-PRESS", shown.GetValue("U_MachineCode", 1));
                Assert.Equal(7.5, Convert.ToDouble(shown.GetValue("U_RunTime", 1)));
                Assert.Equal("1", shown.GetValue("U_RunRate", 1));
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A project chosen on a resources line is that line's project.</summary>
        [Fact]
        public void AProjectChosenOnAResourcesLineIsThatLinesProject()
        {
            const string database = "sbo_test_bomt_prjcfl";
            var company = FreshDatabase.Make(database, "BillOfMaterials");
            try
            {
                // Seeds the standard project table OPRJ directly.
                Insert(database, @"INSERT INTO ""OPRJ"" (""PrjCode"", ""PrjName"") VALUES ('PRJ-NORTH', 'North hall')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                var shown = form.DataSources.DataTables.Item("OprRscGrdDT");
                shown.Rows.Add();
                shown.SetValue("U_RscCode", 0, "M-PRESS");

                // Here the chosen value is the PrjCode itself, 'PRJ-NORTH', not a separate Code as
                // in the user tables.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprRscGrd", "U_Project", "0", "PRJ-NORTH" } });

                Assert.Equal("PRJ-NORTH", shown.GetValue("U_Project", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A negative overlay quantity typed on a line of the operations grid is refused.</summary>
        [Fact]
        public void ANegativeOverlayQuantityOnTheOperationsGridIsRefused()
        {
            // Only the BillOfMaterials module is needed, since no list is opened.
            var company = FreshDatabase.Make("sbo_test_billofmaterials_ovl", "BillOfMaterials");
            try
            {
                var application = Start(out var run);
                var errors = new List<string>();
                // The handler is attached before the form loads and counts error messages only, so
                // warnings or success texts do not affect the asserts.
                application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) errors.Add(text); };
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                // One empty row gives the "cell" actions a row 0 to write into.
                form.DataSources.DataTables.Item("OprGrdDT").Rows.Add();

                // "cell" takes form, grid, column, row and the typed value; 2 is accepted with no
                // error.
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "OprGrd", "U_OprOverlayQty", "0", "2" } });
                Assert.Empty(errors);
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "OprGrd", "U_OprOverlayQty", "0", "-1" } });
                // Assert.Single needs exactly one error, so -1 must raise one message, and a
                // second message would also fail.
                Assert.Single(errors);
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>
        /// Opens its own connection for each call and runs the whole text as one command, so a seed
        /// of several semicolon-separated INSERTs goes in at once; the routing defaults tests call
        /// it too.
        /// </summary>
        internal static void Insert(string database, string sql)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                using (var add = new NpgsqlCommand(sql, db))
                    add.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the UI application and, through run, the non-public static Run method that takes
        /// the application, an action name and a list of arguments. Static means Invoke is always
        /// called with a null target.
        /// </summary>
        internal static Gui.Application Start(out MethodInfo run)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            // ConnectionHolder.Application is set here, before any form is dispatched.
            ConnectionHolder.Application = application;
            // The UI assembly is loaded by name before the two registration calls below.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // If the type or method is not found, run is null, and the first run.Invoke in a test
            // throws a NullReferenceException.
            run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            return application;
        }
    }
}
