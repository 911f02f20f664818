/*
 * Tests the vehicle inspection group and reason screens, each on a fresh database of its own. Open
 * builds the database, connects, registers the handlers, opens the screen by its menu and puts it
 * in add mode. Open also stores the application in a static field that Act uses, so Act works only
 * after Open. Sql runs one statement against the named database and returns the first value as a
 * string; it serves both for inserts and for reading back saved rows.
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The vehicle inspection groups and reasons screens (menus DORBEFEN_VIG, DORBEFEN_VIR), each on a
    /// database of its own with 001's vehicle inspection objects: what the user types in add mode is
    /// saved under the table's next code and find mode shows it again; a reason takes its group from
    /// the group list.
    /// </summary>
    public class VehicleInspectionMasterDataScreenTests
    {
        /// <summary>
        /// Shared by Open and Act and set by the most recent Open.
        /// </summary>
        static Gui.Application application;

        static Gui.Form Open(string database, string menu)
        {
            FreshDatabase.Make(database, "VehicleInspection");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Menu 1282 right after loading leaves the form in add mode.
            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            application.ActivateMenuItem("1282");
            return form;
        }

        static void Act(string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        /// <summary>
        /// The result is cast to string, so any query read through this helper has to return text;
        /// the SELECTs below concatenate their columns with || for that reason.
        /// </summary>
        static string Sql(string database, string sql)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                using (var command = new NpgsqlCommand(sql, db))
                    return (string)command.ExecuteScalar();
            }
        }

        [Fact]
        public void AGroupIsAddedWithItsNameAndFoundAgain()
        {
            Gui.Form form = Open("sbo_test_vig_screen", "DORBEFEN_VIG");
            Act("set", form.UniqueID, "CodTbx", "VG1");
            Act("set", form.UniqueID, "NamTbx", "Trucks");
            Act("press", form.UniqueID, "1");
            // On the empty table the first row is saved with Code 1, followed by the typed group
            // code and name.
            Assert.Equal("1 VG1 Trucks", Sql("sbo_test_vig_screen", "SELECT \"Code\" || ' ' || \"U_VGrpCode\" || ' ' || \"U_VGrpName\" FROM \"@DORBEFEN_OCVR\""));

            // Find mode with the group code alone should reload the name.
            application.ActivateMenuItem("1281");
            Act("set", form.UniqueID, "CodTbx", "VG1");
            Act("press", form.UniqueID, "1");
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Trucks", ((Gui.EditText)form.Items.Item("NamTbx").Specific).Value);
        }

        [Fact]
        public void AReasonTakesItsGroupFromTheListAndKeepsItsChecks()
        {
            Gui.Form form = Open("sbo_test_vir_screen", "DORBEFEN_VIR");
            // This insert has to run after Open, whose FreshDatabase.Make created the database;
            // the group has Code 7 and group code VG1.
            Sql("sbo_test_vir_screen", "INSERT INTO \"@DORBEFEN_OCVR\" (\"Code\", \"Name\", \"U_VGrpCode\", \"U_VGrpName\") VALUES ('7', '7', 'VG1', 'Trucks')");
            Act("set", form.UniqueID, "CodTbx", "R1");
            // The choose picks the group by its Code 7, and its name Trucks then shows in
            // CmpGNmTbx before the save.
            Act("choose", form.UniqueID, "CmpGCdTbx", "7");
            Act("set", form.UniqueID, "ChSplChk", "Y");
            Assert.Equal("Trucks", ((Gui.EditText)form.Items.Item("CmpGNmTbx").Specific).Value);
            Act("press", form.UniqueID, "1");

            // The reason stores the group's code VG1, not its Code 7, along with the check box's
            // Y.
            Assert.Equal("R1 VG1 Y", Sql("sbo_test_vir_screen", "SELECT \"U_RsnCode\" || ' ' || \"U_VGrpCode\" || ' ' || \"U_ChSpills\" FROM \"@DORBEFEN_OCVC\""));
        }
    }
}
