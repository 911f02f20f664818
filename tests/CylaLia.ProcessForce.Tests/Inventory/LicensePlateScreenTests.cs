/*
 * Tests the licence plate form's add and find handling against a PostgreSQL database that the
 * first test instance creates and later instances reuse. On first construction the database is
 * dropped and recreated, and the DI connection is pointed at it through an environment variable.
 * The plate user table, its five alpha fields and the master data object are then added through
 * the DI metadata objects. Each test connects the UI API, registers the handlers, loads a form
 * written as XML and drives it through the non-public Commands.Run entry point.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// The licence plate screen (form type DORBEFEN_LicPlate) on a database of its own that holds the
    /// plate object (DORBEFEN_LicPlate over @DORBEFEN_OLPL) as its 001 table class describes it: a
    /// plate added on the screen is saved with its warehouse, and the screen is left empty in add
    /// mode for the next plate; a plate found on the screen leaves none of the batch and serial rows
    /// shown before.
    /// </summary>
    public class LicensePlateScreenTests : IDisposable
    {
        /// <summary>
        /// This name is used for the admin DROP and CREATE, the DI connection and the direct reads
        /// and inserts, so all of them refer to the same database.
        /// </summary>
        const string Database = "sbo_test_inventory_lpl";
        /// <summary>
        /// Static so that it survives across instances; xUnit creates a new instance for each test,
        /// and only the first constructor builds the schema.
        /// </summary>
        static bool made;
        readonly Company company;

        public LicensePlateScreenTests()
        {
            // Made once a run: the stand-in client keeps its connection to the database.
            if (made)
            {
                // Later instances only reconnect and rely on the table and object that the first
                // instance added. Connect returns 0 on success.
                company = new Company();
                Assert.Equal(0, company.Connect());
                ConnectionHolder.Initialize(null, company);
                return;
            }
            made = true;
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // WITH (FORCE) ends any other sessions on the database so the drop succeeds even
                // when connections remain; the database is then created empty.
                foreach (string sql in new[] { "DROP DATABASE IF EXISTS " + Database + " WITH (FORCE)", "CREATE DATABASE " + Database })
                    using (var command = new NpgsqlCommand(sql, admin))
                        command.ExecuteNonQuery();
            }
            // Pooled Npgsql connections can still point at the dropped database, so the pools are
            // cleared before anything reconnects.
            NpgsqlConnection.ClearAllPools();
            // Set before Connect below, which must reach the newly created database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", "Host=127.0.0.1;Username=postgres;Database=" + Database);
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            // The table name is given without the @; the field definitions, the SQL and the form
            // XML all address it as @DORBEFEN_OLPL.
            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            table.TableName = "DORBEFEN_OLPL";
            table.TableDescription = "Licence Plate";
            table.TableType = BoUTBTableType.bott_MasterData;
            Assert.Equal(0, table.Add());
            // Each of the five fields is a 30-character alpha field. The SQL addresses it with a
            // U_ prefix, as U_LplCode and U_WhsCode show.
            foreach (string name in new[] { "LplCode", "Name", "Status", "WhsCode", "Remarks" })
            {
                var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                field.TableName = "@DORBEFEN_OLPL";
                field.Name = name;
                field.Description = name;
                field.Type = BoFieldTypes.db_Alpha;
                field.EditSize = 30;
                Assert.Equal(0, field.Add());
            }
            // Registers the master data object over the table. Its code matches the ObjectType in
            // the form XML, so the form's add and find work against this table.
            var udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            udo.Code = "DORBEFEN_LicPlate";
            udo.Name = "DORBEFEN_OLPL";
            udo.TableName = "DORBEFEN_OLPL";
            udo.ObjectType = BoUDOObjType.boud_MasterData;
            Assert.Equal(0, udo.Add());
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void APlateAddedOnTheScreenIsSavedWithItsWarehouseAndTheScreenWaitsForTheNext()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            // A random six-character hex suffix keeps each loaded form's UID distinct.
            string uid = "LPL" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // mode="3" opens the form in add mode. The XML defines the button with uid 1 and two
            // edit boxes, bound to U_LplCode and U_WhsCode of the plate table.
            string xml = "<Application><forms><action type=\"add\">" +
                "<form uid=\"" + uid + "\" FormType=\"DORBEFEN_LicPlate\" ObjectType=\"DORBEFEN_LicPlate\" title=\"Licence Plate\" mode=\"3\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"@DORBEFEN_OLPL\"/></action></dbdatasources></datasources>" +
                "<items><action type=\"add\">" +
                "<item uid=\"1\" type=\"4\"><specific caption=\"Add\"/></item>" +
                "<item uid=\"lplCode\" type=\"16\"><specific><databind databound=\"1\" table=\"@DORBEFEN_OLPL\" alias=\"U_LplCode\"/></specific></item>" +
                "<item uid=\"lplWhsCode\" type=\"16\"><specific><databind databound=\"1\" table=\"@DORBEFEN_OLPL\" alias=\"U_WhsCode\"/></specific></item>" +
                "</action></items></form></action></forms></Application>";
            application.LoadBatchActions(ref xml);

            // The warehouse is typed before the code; after the add, the test expects focus back
            // on lplWhsCode.
            run.Invoke(null, new object[] { application, "set", new List<string> { uid, "lplWhsCode", "01" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { uid, "lplCode", "LP0001" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { uid, "1" } });

            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                // Reads the saved row by plate code. Code must be non-empty even though no form
                // field is bound to it, and U_WhsCode is trimmed before it is compared.
                using (var saved = new NpgsqlCommand(@"SELECT ""Code"", ""U_WhsCode"" FROM ""@DORBEFEN_OLPL"" WHERE ""U_LplCode"" = 'LP0001'", db))
                using (var reader = saved.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.False(string.IsNullOrEmpty(Convert.ToString(reader[0])));
                    Assert.Equal("01", Convert.ToString(reader[1]).Trim());
                }
            }
            // After a successful add, the form is expected to stay in add mode with the warehouse
            // cleared and focus on the warehouse box, ready for the next plate.
            Gui.Form form = application.Forms.Item(uid);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal(string.Empty, form.DataSources.DBDataSources.Item("@DORBEFEN_OLPL").GetValue("U_WhsCode", 0).Trim());
            Assert.Equal("lplWhsCode", form.ActiveItem);
        }

        [Fact]
        public void APlateFoundOnTheScreenLeavesNoBatchOrSerialRowsOfTheOneBefore()
        {
            // The plate to be found is inserted directly into the table with Code P2, plate LP0002
            // and warehouse 01, without going through the object.
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var add = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OLPL"" (""Code"", ""Name"", ""U_LplCode"", ""U_WhsCode"") VALUES ('P2', 'P2', 'LP0002', '01')", db))
                    add.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            string uid = "LPL" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // mode="0" opens the form in find mode. It also declares two data tables, BatchNumbers
            // and SerialNumbers, each with a single U_LplCode column to hold the rows of an
            // earlier plate.
            string xml = "<Application><forms><action type=\"add\">" +
                "<form uid=\"" + uid + "\" FormType=\"DORBEFEN_LicPlate\" ObjectType=\"DORBEFEN_LicPlate\" title=\"Licence Plate\" mode=\"0\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"@DORBEFEN_OLPL\"/></action></dbdatasources>" +
                "<DataTables><DataTable Uid=\"BatchNumbers\"><Columns><Column Uid=\"U_LplCode\" Type=\"1\" MaxLength=\"30\"/></Columns></DataTable>" +
                "<DataTable Uid=\"SerialNumbers\"><Columns><Column Uid=\"U_LplCode\" Type=\"1\" MaxLength=\"30\"/></Columns></DataTable></DataTables></datasources>" +
                "<items><action type=\"add\">" +
                "<item uid=\"1\" type=\"4\"><specific caption=\"Find\"/></item>" +
                "<item uid=\"lplCode\" type=\"16\"><specific><databind databound=\"1\" table=\"@DORBEFEN_OLPL\" alias=\"U_LplCode\"/></specific></item>" +
                "<item uid=\"lplWhsCode\" type=\"16\"><specific><databind databound=\"1\" table=\"@DORBEFEN_OLPL\" alias=\"U_WhsCode\"/></specific></item>" +
                "</action></items></form></action></forms></Application>";
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item(uid);
            // Puts one row in each table, tagged with the other plate's code LP0001, so a find
            // that does not clear the tables leaves a count of 1 instead of 0.
            foreach (string table in new[] { "BatchNumbers", "SerialNumbers" })
            {
                form.DataSources.DataTables.Item(table).Rows.Add();
                form.DataSources.DataTables.Item(table).SetValue("U_LplCode", 0, "LP0001");
            }

            run.Invoke(null, new object[] { application, "set", new List<string> { uid, "lplCode", "LP0002" } });
            // Item 1 is captioned Find here; pressing it searches by the plate code just typed.
            run.Invoke(null, new object[] { application, "press", new List<string> { uid, "1" } });

            // The found record loads in OK mode with its warehouse 01, and both data tables must
            // have been emptied to zero rows.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("01", form.DataSources.DBDataSources.Item("@DORBEFEN_OLPL").GetValue("U_WhsCode", 0).Trim());
            Assert.Equal(0, form.DataSources.DataTables.Item("BatchNumbers").Rows.Count);
            Assert.Equal(0, form.DataSources.DataTables.Item("SerialNumbers").Rows.Count);
        }
    }
}
