// The bill of materials screen (menu DORBEFEN_2, form DORBEFEN_OBOMCode, its form XML) on a database of its
// own with 001's bill of materials object: opened behind the licence check, a bill of materials with one
// component line is added through its data handler and found again in find mode by its item code.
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
    public class BillOfMaterialsScreenTests
    {
        /// <summary>
        /// The database of the first test only; the other tests name their own.
        /// </summary>
        const string Database = "sbo_test_bom_screen";

        [Fact]
        public void ABillOfMaterialsAddedOnTheScreenIsFoundAgainByItsItem()
        {
            // The database is fresh and unseeded, yet the add goes through with codes such as
            // BOM-CAKE and FLOUR that have no item rows.
            FreshDatabase.Make(Database, "BillOfMaterials");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            // Dispatching menu DORBEFEN_2 must give the form type DORBEFEN_OBOMCode, opened in add
            // mode.
            Assert.Equal("DORBEFEN_OBOMCode", form.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
            // Header values are written straight into the data source's record 0; only the line
            // needs an inserted record.
            header.SetValue("U_ItemCode", 0, "BOM-CAKE");
            header.SetValue("U_Revision", 0, "R1");
            header.SetValue("U_Quantity", 0, "2");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "FLOUR");
            lines.SetValue("U_Quantity", 0, "3");
            ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
            // In add mode, item 1 runs the add through the screen's data handler.
            form.Items.Item("1").Click();

            // The add is checked directly in PostgreSQL; the quantities are cast to float8 so that
            // 2 and 3 print as plain numbers.
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT concat_ws(' ', h.""U_ItemCode"", h.""U_Revision"", h.""U_Quantity""::float8, l.""U_ItemCode"", l.""U_Quantity""::float8)
                    FROM ""@DORBEFEN_OBOM"" h JOIN ""@DORBEFEN_BOM1"" l ON l.""Code"" = h.""Code""", db))
                    Assert.Equal("BOM-CAKE R1 2 FLOUR 3", read.ExecuteScalar());
            }

            // Menu 1281 puts the form in find mode; item 7 takes the item code and item 1 runs the
            // search, which leaves the form in OK mode with the bill loaded.
            api.GetApplication().ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("7").Specific).Value = "BOM-CAKE";
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("R1", header.GetValue("U_Revision", 0).Trim());
            var matrix = (Gui.Matrix)form.Items.Item("Items").Specific;
            // The one saved line is back in the matrix, with its item in col_1 of row 1.
            Assert.Equal(1, matrix.RowCount);
            Assert.Equal("FLOUR", ((Gui.EditText)matrix.Columns.Item("col_1").Cells.Item(1).Specific).Value);
        }

        // A found bill locks the bin cell of a line issued manually (M), the items matrix's col_bin by its place,
        // and leaves it open on a backflush (B) line.
        [Fact]
        public void AFoundBillLocksTheBinOfALineIssuedManually()
        {
            var company = FreshDatabase.Make("sbo_test_billofmaterials_bombin", "BillOfMaterials", "ItemDetails");
            ((SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)).DoQuery(
                @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"") VALUES ('B1', 'B1', 'CAKE', 'R1');
                INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_IssueType"") VALUES ('B1', 1, 'FLOUR', 'M'), ('B1', 2, 'SUGAR', 'B')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            // The bill is found by its item CAKE so that the lock is set as the bill loads.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("7").Specific).Value = "CAKE";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            // What the stand-in client refuses is read from its output.
            PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
            var log = new System.IO.StringWriter();
            output.SetValue(null, log);
            // A bin code is typed into col_bin of both rows while output is captured; the trimmed
            // log must be exactly one error, for row 1, so row 2 took the value.
            foreach (var row in new[] { "1", "2" })
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "Items", "col_bin", row, "01-A1" } });
            output.SetValue(null, Console.Out);
            Assert.Equal("ERROR: cell col_bin 1 is not editable", log.ToString().Trim());
            company.Disconnect();
        }

        // An update is refused while a scrap line issued by backflush (B) holds a batch managed item, the last line
        // too and after a line whose item is not managed so.
        [Fact]
        public void AnUpdateIsRefusedForABackflushScrapLineOfABatchItem()
        {
            const string database = "sbo_test_bom_scrapissue";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails");
            try
            {
                // Seeding and startup reuse the helpers of
                // BillOfMaterialsTechnologyRoutingChoiceTests. PEEL is not batch managed and SEED
                // is, and both are backflush scrap lines, so the refusing line is the last one and
                // comes after a line that passes.
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""OITM"" (""ItemCode"", ""ManBtchNum"") VALUES ('CAKE', 'N'), ('PEEL', 'N'), ('SEED', 'Y');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('B1', 'B1', 'CAKE', 'R1', 1);
                    INSERT INTO ""@DORBEFEN_BOM4"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_IssueType"") VALUES ('B1', 1, 'PEEL', 'B'), ('B1', 2, 'SEED', 'B')");
                Gui.Application application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out MethodInfo run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("7").Specific).Value = "CAKE";
                form.Items.Item("1").Click();
                // Setting Quantity to 2 on the found bill puts the form in update mode, and the
                // click tries the update.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "Quantity", "2" } });
                form.Items.Item("1").Click();

                // After the refusal the form is still in update mode and the stored quantity is
                // still 1, not 2.
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
                {
                    db.Open();
                    using (var read = new NpgsqlCommand(@"SELECT ""U_Quantity""::float8 FROM ""@DORBEFEN_OBOM""", db))
                        Assert.Equal(1.0, read.ExecuteScalar());
                }
            }
            finally
            {
                company.Disconnect();
            }
        }

        // Lines typed on the screen get their results for the bill's quantity (quantity x factor, a component plus its
        // scrap %; a formula's number, "(n)" being the result of the line of sequence n) and their batch results (for the
        // batch size per the bill's quantity), which the add saves; a formula that gives no number shows its error.
        [Fact]
        public void TypedLinesGetTheirResultsAndBatchResultsWhichTheAddSaves()
        {
            const string database = "sbo_test_bom_results";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails");
            try
            {
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('CAKE', 'Cake'), ('FLOUR', 'Flour'), ('SUGAR', 'Sugar')");
                Gui.Application application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out MethodInfo run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                // The first word is the command, the rest are its arguments for the command
                // runner.
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });
                // The header item CAKE is chosen in item 7, the bill quantity is set to 2 and the
                // batch size BtcSizTbx to 4.
                Do("choose", form.UniqueID, "7", "CAKE");
                Do("set", form.UniqueID, "Quantity", "2");
                Do("set", form.UniqueID, "BtcSizTbx", "4");
                // Each entry is row, item, sequence (col_0), quantity and scrap %; factor Fac is 1
                // on both lines.
                foreach (string[] line in new[] { new[] { "1", "FLOUR", "10", "2", "50" }, new[] { "2", "SUGAR", "20", "3", "0" } })
                {
                    // A right click on Items followed by menu 1292 adds a line, which the choose
                    // then fills on the entry's row.
                    Do("rclick", form.UniqueID, "Items");
                    Do("menu", "1292");
                    Do("choose", form.UniqueID, "Items", "col_1", line[0], line[1]);
                    foreach (var cell in new[] { new[] { "col_0", line[2] }, new[] { "Fac", "1" }, new[] { "Qty", line[3] }, new[] { "Scr", line[4] } })
                        Do("cell", form.UniqueID, "Items", cell[0], line[0], cell[1]);
                }
                // The formula sits on SUGAR's line and refers to sequence 10, FLOUR; the 8 checked
                // below shows that U_Quantity adds the bill's 2, not the line's 3.
                Do("cell", form.UniqueID, "Items", "formula", "2", "=(10)*2+U_Quantity");

                PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
                var log = new System.IO.StringWriter();
                output.SetValue(null, log);
                // The malformed formula 2+ goes on FLOUR's line with the output captured; the
                // check below still finds FLOUR's saved result at 3.
                Do("cell", form.UniqueID, "Items", "formula", "1", "2+");
                output.SetValue(null, Console.Out);
                Assert.Contains("STATUS error: Syntax error", log.ToString());
                form.Items.Item("1").Click();

                // FLOUR 2 x 1 + 50 % = 3, SUGAR 3 x 2 + 2 = 8; for a batch of 4 of the bill's 2: 6 and 16.
                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
                {
                    db.Open();
                    // Results are listed in LineId order, each line's item, result and batch
                    // result cast to float8.
                    using (var read = new NpgsqlCommand(@"SELECT string_agg(concat_ws(' ', ""U_ItemCode"", ""U_Result""::float8, ""U_BatchResult""::float8), ', ' ORDER BY ""LineId"") FROM ""@DORBEFEN_BOM1""", db))
                        Assert.Equal("FLOUR 3 6, SUGAR 8 16", read.ExecuteScalar());
                }
            }
            finally
            {
                company.Disconnect();
            }
        }

        // Two lines exchanging their sequences, one cell at a time, keep the formula references on their lines.
        [Fact]
        public void ExchangedSequencesKeepEachFormulaReferenceOnItsLine()
        {
            const string database = "sbo_test_bom_seqswap";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails");
            try
            {
                // FLOUR, sequence 10, refers to (20), which is SUGAR; SUGAR, sequence 20, refers
                // to (10), which is FLOUR.
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('B1', 'B1', 'CAKE', 'R1', 1);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_LineNum"", ""U_Sequence"", ""U_ItemCode"", ""U_Formula"") VALUES ('B1', 1, 1, 10, 'FLOUR', '(20)'), ('B1', 2, 2, 20, 'SUGAR', '(10)')");
                Gui.Application application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out MethodInfo run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("7").Specific).Value = "CAKE";
                form.Items.Item("1").Click();
                // Row 1 takes 20 while row 2 still holds 20, so for a moment two lines share a
                // sequence; only then does row 2 take 10.
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "Items", "col_0", "1", "20" } });
                run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "Items", "col_0", "2", "10" } });

                var matrix = (Gui.Matrix)form.Items.Item("Items").Specific;
                // After the swap FLOUR is sequence 20 and SUGAR is 10, so FLOUR's reference to
                // SUGAR becomes (10) and SUGAR's reference to FLOUR becomes (20).
                Assert.Equal("(10) (20)", ((Gui.EditText)matrix.Columns.Item("formula").Cells.Item(1).Specific).Value + " " + ((Gui.EditText)matrix.Columns.Item("formula").Cells.Item(2).Specific).Value);
            }
            finally
            {
                // Disconnect sits in finally, so a failed assertion still releases the company.
                company.Disconnect();
            }
        }
    }
}
