/*
 * Each test gets a new instance, so the constructor runs before every test. It creates the
 * PostgreSQL database if it is missing and connects a DI company. It adds the qualifications user
 * table with its two fields and the UDO only if they are absent. Last, it resets the table to the
 * single row A. The tests then open the screen through FormDispatcher and check the matrix against
 * the table, and Dispose disconnects the company.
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The qualification screen (menu DORBEFEN_OQCQ, form DORBEFEN_QCQual) on a database of its own
    /// that holds the qualification object (DORBEFEN_QCQual over @DORBEFEN_OQCQ). The screen is opened
    /// behind the licence check, as its menu entry would open it once the licence is granted.
    /// </summary>
    public class QualificationScreenTests : IDisposable
    {
        /// <summary>
        /// The database name appears again in the pg_database check and in CREATE DATABASE below,
        /// so all three must change together.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qc";
        readonly Company company;

        public QualificationScreenTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // The existence check and CREATE DATABASE run on the postgres maintenance database.
            // PostgreSQL has no CREATE DATABASE IF NOT EXISTS, so pg_database is queried first,
            // and a null scalar means the database is missing.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_qc'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_qc", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // DI API calls return 0 on success, so any other code fails the test here.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            // Only the first run on a new database enters this block. Later runs find the table
            // and keep its fields and rows.
            if (!table.GetByKey("DORBEFEN_OQCQ"))
            {
                table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
                table.TableName = "DORBEFEN_OQCQ";
                table.TableDescription = "Qualifications";
                table.TableType = BoUTBTableType.bott_MasterData;
                Assert.Equal(0, table.Add());
                var rating = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                // Fields are added to the table by its stored name, with the @ prefix. The table
                // itself was added without it.
                rating.TableName = "@DORBEFEN_OQCQ";
                rating.Name = "Rating";
                rating.Description = "Rating";
                rating.Type = BoFieldTypes.db_Numeric;
                Assert.Equal(0, rating.Add());
                var remarks = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                remarks.TableName = "@DORBEFEN_OQCQ";
                remarks.Name = "Remarks";
                remarks.Description = "Remarks";
                remarks.Type = BoFieldTypes.db_Memo;
                Assert.Equal(0, remarks.Add());
            }
            // Registers the master data object over the table, with deletion allowed, unless it
            // already exists.
            var udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            if (!udo.GetByKey("DORBEFEN_QCQual"))
            {
                udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                udo.Code = "DORBEFEN_QCQual";
                udo.Name = "DORBEFEN_QCQual";
                udo.TableName = "DORBEFEN_OQCQ";
                udo.ObjectType = BoUDOObjType.boud_MasterData;
                udo.CanDelete = BoYesNoEnum.tYES;
                Assert.Equal(0, udo.Add());
            }
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Both statements run in one command. Every test therefore starts with exactly one
                // row: A, Approved, rating 5, remarks audited.
                using (var reset = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OQCQ""; INSERT INTO ""@DORBEFEN_OQCQ"" (""Code"", ""Name"", ""U_Rating"", ""U_Remarks"") VALUES ('A', 'Approved', 5, 'audited')", db))
                    reset.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void TheStoredQualificationIsListedAndOneTypedIntoTheEmptyRowIsAddedOnOk()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm();
            var matrix = (Gui.Matrix)form.Items.Item("DataMtx").Specific;
            // Two rows: the stored A and one empty row left for entry.
            Assert.Equal(2, matrix.RowCount);
            Assert.Equal("A", matrix.Columns.Item("Code").Cells.Item(1).Value);
            Assert.Equal("5", matrix.Columns.Item("Rating").Cells.Item(1).Value);
            // Cell 1 of the stored row is read-only.
            Assert.False(matrix.CommonSetting.GetCellEditable(1, 1));

            // The new qualification is typed into the empty row 2.
            matrix.Columns.Item("Code").Cells.Item(2).Specific.Value = "C";
            matrix.Columns.Item("Name").Cells.Item(2).Specific.Value = "Conditional";
            matrix.Columns.Item("Rating").Cells.Item(2).Specific.Value = "2";
            // The form is put into update mode before OK is pressed.
            form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // concat_ws joins each row's columns with spaces, and string_agg joins the rows
                // with ", " in Code order. The result is "A Approved 5, C Conditional 2".
                using (var read = new NpgsqlCommand(@"SELECT string_agg(concat_ws(' ', ""Code"", ""Name"", ""U_Rating""), ', ' ORDER BY ""Code"") FROM ""@DORBEFEN_OQCQ""", db))
                    Assert.Equal("A Approved 5, C Conditional 2", read.ExecuteScalar());
            }
            // After the save there are three rows: A, C and a new empty row, and row 2 is now
            // read-only like row 1.
            Assert.Equal(3, matrix.RowCount);
            Assert.False(matrix.CommonSetting.GetCellEditable(2, 1));
        }

        [Fact]
        public void OnAnEmptyTableTheScreenOpensWithItsEmptyRow()
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Removes the row A that the constructor inserted before the screen is opened.
                using (var reset = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OQCQ""", db))
                    reset.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm();
            var matrix = (Gui.Matrix)form.Items.Item("DataMtx").Specific;
            // With no stored rows, only the entry row is shown, numbered 1 in the # column.
            Assert.Equal(1, matrix.RowCount);
            Assert.Equal("1", matrix.Columns.Item("#").Cells.Item(1).Value);
        }
    }
}
