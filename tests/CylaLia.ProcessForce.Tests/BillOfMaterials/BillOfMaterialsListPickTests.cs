/*
 * Runs one choose-from-list pick per theory case, each on a database made for that case. It seeds
 * a project, a business partner, a distribution rule, an active second dimension, an item, a
 * warehouse and a bin, starts the UI add-on, opens the bill of materials screen and sends a choose
 * command for a header field or a matrix cell. After the pick, every field named in the case is
 * read back from record 0 of the case's table. Insert writes the seed data through Npgsql, and
 * Start wires up the client and returns the reflected command runner.
 */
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
    /// The bill of materials screen (menu DORBEFEN_2) behind the licence check, each pick on a database of its own:
    /// what is chosen in the header's and the rows' project, business partner, dimension, bin, warehouse and item lists is written
    /// by the screen's choose-from-list handler into the bill (the company has two dimensions).
    /// </summary>
    public class BillOfMaterialsListPickTests
    {
        /// <summary>
        /// Each row gives the job (the database suffix), the form item, the matrix column (empty
        /// for a header field), the data source table, one or more space-separated fields and the
        /// value picked; the ocrh case expects both U_OccrCode and U_OcrCode to be filled.
        /// </summary>
        [Theory]
        [InlineData("prjh", "Project", "", "@DORBEFEN_OBOM", "U_Project", "PRJ-NORTH")]
        [InlineData("ocrh", "190", "", "@DORBEFEN_OBOM", "U_OccrCode U_OcrCode", "SALES")]
        [InlineData("whsi", "Items", "col_122", "@DORBEFEN_BOM1", "U_WhsCode", "02")]
        [InlineData("itmc", "CoProducts", "col_1", "@DORBEFEN_BOM3", "U_ItemCode", "CAKE")]
        [InlineData("whsc", "CoProducts", "col_122", "@DORBEFEN_BOM3", "U_WhsCode", "02")]
        [InlineData("itmp", "Phantoms", "col_1", "@DORBEFEN_BOM5", "U_ItemCode", "CAKE")]
        [InlineData("itms", "Scraps", "col_1", "@DORBEFEN_BOM4", "U_ItemCode", "CAKE")]
        [InlineData("whss", "Scraps", "col_122", "@DORBEFEN_BOM4", "U_WhsCode", "02")]
        [InlineData("bp", "BpCode", "", "@DORBEFEN_OBOM", "U_BpCode", "C-ANNA")]
        [InlineData("ocri", "Items", "OcrCode2", "@DORBEFEN_BOM1", "U_OcrCode2", "SALES")]
        [InlineData("prji", "Items", "Project", "@DORBEFEN_BOM1", "U_Project", "PRJ-NORTH")]
        [InlineData("bin", "Items", "col_bin", "@DORBEFEN_BOM1", "U_BinCode", "7")]
        [InlineData("ocrc", "CoProducts", "OcrCode", "@DORBEFEN_BOM3", "U_OcrCode", "SALES")]
        [InlineData("prjc", "CoProducts", "Project", "@DORBEFEN_BOM3", "U_Project", "PRJ-NORTH")]
        [InlineData("ocrs", "Scraps", "OcrCode5", "@DORBEFEN_BOM4", "U_OcrCode5", "SALES")]
        [InlineData("prjs", "Scraps", "Project", "@DORBEFEN_BOM4", "U_Project", "PRJ-NORTH")]
        public void AValueChosenInAListIsTheBillsValue(string job, string item, string column, string table, string field, string value)
        {
            // The "_2" before the job keeps these names apart from the item substitute pick's
            // databases, which also start with sbo_test_billofmaterials_.
            string database = "sbo_test_billofmaterials_2" + job;
            var company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails");
            try
            {
                // Dimension 2 is made active for the OcrCode2 case; bin AbsEntry 7 has the code
                // 01-A1 in warehouse 01.
                Insert(database, @"INSERT INTO ""OPRJ"" (""PrjCode"", ""PrjName"") VALUES ('PRJ-NORTH', 'North hall');
                    INSERT INTO ""OCRD"" (""CardCode"", ""CardName"") VALUES ('C-ANNA', 'Anna');
                    INSERT INTO ""OOCR"" (""OcrCode"", ""OcrName"") VALUES ('SALES', 'Sales');
                    UPDATE ""ODIM"" SET ""DimActive"" = 'Y' WHERE ""DimCode"" = 2;
                    INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('CAKE', 'Cake');
                    INSERT INTO ""OWHS"" (""WhsCode"", ""WhsName"") VALUES ('02', 'South');
                    INSERT INTO ""OBIN"" (""AbsEntry"", ""BinCode"", ""WhsCode"") VALUES (7, '01-A1', '01')");
                var application = Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                var lines = form.DataSources.DBDataSources.Item(table);
                // A header pick sends form, item and value; for a matrix the column and row "1"
                // are inserted at index 2, giving form, item, column, "1", value.
                var args = new List<string> { form.UniqueID, item, value };
                if (column.Length > 0)
                {
                    // A matrix pick needs a row, so one line with item FLOUR is inserted into the
                    // case's table and loaded into the matrix named by item.
                    lines.InsertRecord(0);
                    lines.SetValue("U_ItemCode", 0, "FLOUR");
                    ((Gui.Matrix)form.Items.Item(item).Specific).LoadFromDataSource();
                    args.InsertRange(2, new[] { column, "1" });
                }

                run.Invoke(null, new object[] { application, "choose", args });

                // The bin case picks AbsEntry 7 but the bill keeps the bin's code, so 01-A1 is
                // expected for "7"; every other value is expected back as picked, in each listed
                // field.
                foreach (var name in field.Split(' '))
                    Assert.Equal(value == "7" ? "01-A1" : value, lines.GetValue(name, 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>
        /// Runs the SQL, which may hold several statements, on the named local PostgreSQL database
        /// as user postgres, then closes the command and the connection.
        /// </summary>
        static void Insert(string database, string sql)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                using (var add = new NpgsqlCommand(sql, db))
                    add.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Connects the UI client, puts its application in the connection holder, loads the UI
        /// assembly, registers the event handlers and hands back the internal Commands.Run, which
        /// is invoked as (application, command, argument list).
        /// </summary>
        static Gui.Application Start(out MethodInfo run)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            return application;
        }
    }
}
