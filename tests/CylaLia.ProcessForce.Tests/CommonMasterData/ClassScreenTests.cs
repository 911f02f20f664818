/*
 * Tests the class screen against a Postgres database that the constructor creates on first use and
 * empties before every test. The constructor sets the DI connection variable, connects a Company
 * and hands it to ConnectionHolder. It then adds the class table, its three fields and the
 * master-data object, but only when the object is not yet registered. xUnit builds a new instance
 * per test, so this setup runs before each test and Dispose disconnects afterwards. The test fills
 * the empty matrix row through the UI objects, clicks item 1, and checks both the table and the
 * reloaded matrix.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.CommonMasterData
{
    /// <summary>
    /// The class screen (menu and form DORBEFEN_Class) on a database of its own that holds the class
    /// object (DORBEFEN_Class over @DORBEFEN_OCLS). The screen is opened behind the licence check, as
    /// its menu entry would open it once the licence is granted.
    /// </summary>
    public class ClassScreenTests : IDisposable
    {
        /// <summary>
        /// The Company and the test's own queries both use this string. Its database name must
        /// match the one the constructor looks up and creates.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_commonmasterdata_bom5";
        readonly Company company;

        public ClassScreenTests()
        {
            // The variable is set before the Company is created and connected, and it holds the
            // same string the test reads through.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // pg_database has one row per database. A null scalar means there is no row, so
                // the database is created; on later runs the existing one is reused.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_commonmasterdata_bom5'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_commonmasterdata_bom5", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // Connect returns 0 on success; any other code fails the test here, before any setup.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            var udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            // Table, fields and object are added only when the object is missing. A database kept
            // from an earlier run therefore keeps its schema and is only emptied below.
            if (!udo.GetByKey("DORBEFEN_Class"))
            {
                var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
                table.TableName = "DORBEFEN_OCLS";
                table.TableDescription = "Classes";
                table.TableType = BoUTBTableType.bott_MasterData;
                Assert.Equal(0, table.Add());
                // Each field is alphanumeric with the given edit size. The table name takes the @
                // prefix here but not where the table itself was added.
                foreach (var (name, size) in new[] { ("Description", 254), ("Entity", 2), ("OutOfService", 1) })
                {
                    var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                    field.TableName = "@DORBEFEN_OCLS";
                    field.Name = name;
                    field.Description = name;
                    field.Type = BoFieldTypes.db_Alpha;
                    field.EditSize = size;
                    Assert.Equal(0, field.Add());
                }
                udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                udo.Code = "DORBEFEN_Class";
                udo.Name = "DORBEFEN_OCLS";
                udo.TableName = "DORBEFEN_OCLS";
                udo.ObjectType = BoUDOObjType.boud_MasterData;
                udo.CanDelete = BoYesNoEnum.tYES;
                Assert.Equal(0, udo.Add());
            }
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Rows from earlier runs are deleted, so the screen opens with only its empty row
                // and the read-back sees exactly one record.
                using (var clear = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OCLS""", db))
                    clear.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Closes the Company the constructor connected; xUnit calls this after each test.
            company.Disconnect();
        }

        [Fact]
        public void AClassTypedIntoTheEmptyRowIsSavedOnOkAndTheScreenReloadsWithANewEmptyRow()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
            var matrix = (Gui.Matrix)form.Items.Item("DataMtx").Specific;
            // With the table empty, the matrix holds a single row, the empty row for a new class.
            Assert.Equal(1, matrix.RowCount);

            matrix.Columns.Item("Code").Cells.Item(1).Specific.Value = "PUMP";
            matrix.Columns.Item("Desc").Cells.Item(1).Specific.Value = "Pumps";
            matrix.Columns.Item("Entity").Cells.Item(1).Specific.Select("TS", Gui.BoSearchKey.psk_ByValue);
            // The test sets the mode by hand here, before item 1 is clicked.
            form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Only Code, Desc and Entity were filled, so Name must come out as a copy of Code
                // and OutOfService as N.
                using (var read = new NpgsqlCommand(@"SELECT concat_ws(' ', ""Code"", ""Name"", ""U_Description"", ""U_Entity"", ""U_OutOfService"") FROM ""@DORBEFEN_OCLS""", db))
                    Assert.Equal("PUMP PUMP Pumps TS N", read.ExecuteScalar());
            }
            // After the reload, the saved class is row 1 and a new empty row makes the count 2.
            // GetCellEditable(1, 1) being false shows the saved row's first column is locked.
            Assert.Equal(2, matrix.RowCount);
            Assert.Equal("PUMP", matrix.Columns.Item("Code").Cells.Item(1).Value);
            Assert.False(matrix.CommonSetting.GetCellEditable(1, 1));
        }
    }
}
