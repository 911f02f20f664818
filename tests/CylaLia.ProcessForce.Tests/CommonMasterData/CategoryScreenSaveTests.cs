/*
 * One UI test types a category into the first matrix row and saves it with item 1. It then checks
 * the stored row in Postgres and the screen's Data table. The database is rebuilt by
 * FreshDatabase.Make, and the event handlers are registered before the form is dispatched, so the
 * typed cells reach the screen's handlers.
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
    /// The categories screen (menu DORBEFEN_Category) on a database of its own with 001's category
    /// object: a category typed into the matrix's empty row is added by Update through the category
    /// object and the matrix is reloaded from the table.
    /// </summary>
    public class CategoryScreenSaveTests
    {
        /// <summary>
        /// The database name in this string must stay equal to the one FreshDatabase.Make builds at
        /// the start of the test.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_category_screen";

        static void Run(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void ACategoryTypedIntoTheEmptyRowIsAdded()
        {
            FreshDatabase.Make("sbo_test_category_screen", "CommonMasterData.Category");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
            Run(application, "cell", form.UniqueID, "DataMtx", "Code", "1", "CAT1");
            Run(application, "cell", form.UniqueID, "DataMtx", "Desc", "1", "Pumps");
            Run(application, "cell", form.UniqueID, "DataMtx", "ClassCode", "1", "CL1");
            // Typing into the cells alone must have put the form into update mode; this is checked
            // before item 1 is pressed.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            Run(application, "press", form.UniqueID, "1");

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // concat_ws joins the four columns with spaces, so one scalar compares the whole
                // row. Name is expected to be a copy of Code, giving "CAT1 CAT1".
                using (var read = new NpgsqlCommand(@"SELECT concat_ws(' ', ""Code"", ""Name"", ""U_Description"", ""U_ClassCode"") FROM ""@DORBEFEN_OCTG""", db))
                    Assert.Equal("CAT1 CAT1 Pumps CL1", read.ExecuteScalar());
            }
            Gui.DataTable data = form.DataSources.DataTables.Item("Data");
            // OrgCode in row 0 of the Data table holding CAT1 shows the matrix was reloaded from
            // the table after the save.
            Assert.Equal("CAT1", data.GetValue("OrgCode", 0));
        }
    }
}
