/*
 * Two UI tests drive the categories screen through the client's command runner, then check the
 * database or the active form. Each test builds its own database with FreshDatabase.Make, connects
 * to the client, loads the UI assembly and registers events before the screen is dispatched, so
 * the screen's handlers are attached before any command reaches it. Run reaches the runner by
 * reflection, and Scalar reads single values with Npgsql from the first test's database.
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

namespace CylaLia.ProcessForce.Tests.CommonMasterData
{
    /// <summary>
    /// The categories screen's row jobs on a database of its own with 001's category and class objects:
    /// the class pick of a row, the class link arrow and the Delete Row entry of the row's context menu.
    /// </summary>
    public class CategoryRowJobsTests
    {
        /// <summary>
        /// Scalar always opens this database. The link test builds Database + "_link" instead and
        /// reads nothing back through Scalar.
        /// </summary>
        const string Database = "sbo_test_commonmasterdata_category";

        /// <summary>
        /// Finds the static non-public Run on SAPbouiCOM.Commands in the client library's assembly
        /// and invokes it with the application, the verb and the arguments as a List&lt;string&gt;.
        /// If the type or the method is absent, the chained call throws NullReferenceException.
        /// </summary>
        static void Run(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there is none. The inserts at
        /// the start of the first test go through here too, and their result is ignored.
        /// </summary>
        static object Scalar(string sql)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var read = new NpgsqlCommand(sql, db))
                    return read.ExecuteScalar();
            }
        }

        [Fact]
        public void AClassPickedForARowIsSavedAndADeletedRowIsRemoved()
        {
            FreshDatabase.Make(Database, "CommonMasterData.Category", "CommonMasterData.Class");
            // One class and one category exist before the screen opens. PUMP is the class the new
            // row will pick, and OLD is the existing category, so the new category goes into row
            // 2.
            Scalar(@"INSERT INTO ""@DORBEFEN_OCLS"" (""Code"", ""Name"", ""U_Description"", ""U_Entity"", ""U_OutOfService"") VALUES ('PUMP', 'PUMP', 'Pumps', 'TS', 'N')");
            Scalar(@"INSERT INTO ""@DORBEFEN_OCTG"" (""Code"", ""Name"", ""U_Description"", ""U_Entity"") VALUES ('OLD', 'OLD', 'Old', 'TS')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
            Run(application, "cell", form.UniqueID, "DataMtx", "Code", "2", "CAT1");
            Run(application, "cell", form.UniqueID, "DataMtx", "Entity", "2", "TS");
            // choose fills the ClassCode cell of row 2 through the column's list rather than by
            // typing.
            Run(application, "choose", form.UniqueID, "DataMtx", "ClassCode", "2", "PUMP");
            // The right click on row 1 marks the OLD row, so the DeleteRow menu entry that follows
            // removes that row.
            Run(application, "rclick", form.UniqueID, "DataMtx", "Code", "1");
            Run(application, "menu", "DeleteRow", form.UniqueID);
            // Item 1 is pressed only after both the new row and the deletion, so one save has to
            // write both changes.
            Run(application, "press", form.UniqueID, "1");

            Assert.Equal("PUMP", Scalar(@"SELECT ""U_ClassCode"" FROM ""@DORBEFEN_OCTG"" WHERE ""Code"" = 'CAT1'"));
            // Npgsql returns COUNT(*) as a long, hence the 0L.
            Assert.Equal(0L, Scalar(@"SELECT COUNT(*) FROM ""@DORBEFEN_OCTG"" WHERE ""Code"" = 'OLD'"));
        }

        [Fact]
        public void TheClassLinkArrowOpensTheClassesScreen()
        {
            FreshDatabase.Make(Database + "_link", "CommonMasterData.Category", "CommonMasterData.Class");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
            // No class row is inserted in this database, so the arrow has only the cell's value
            // PUMP to go on.
            Run(application, "cell", form.UniqueID, "DataMtx", "ClassCode", "1", "PUMP");
            Run(application, "link", form.UniqueID, "DataMtx", "ClassCode", "1");
            // The form the link opens becomes the client's active form, so its TypeEx tells which
            // screen was opened.
            Assert.Equal("DORBEFEN_Class", application.Forms.ActiveForm.TypeEx);
        }
    }
}
