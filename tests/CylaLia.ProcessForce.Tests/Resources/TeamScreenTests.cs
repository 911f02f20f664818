/*
 * Runs the teams screen through add and find. The first test types remarks and a code in add mode,
 * presses item 1, reads the stored row straight from PostgreSQL, then finds the team again in find
 * mode by its remarks alone. The second seeds two employees, a team with chargehand 1 and one
 * member line for employee 2 through Npgsql. It then finds the team by code and checks that the
 * chargehand box and the member row show full names.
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

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// The teams screen (menu DORBEFEN_19) on a database of its own with 001's team object: a team
    /// added with a code and remarks typed into their boxes gets the table's next code from the screen's
    /// data handler, and find mode finds it again by those remarks.
    /// </summary>
    public class TeamScreenTests
    {
        /// <summary>
        /// The same database the first test builds with FreshDatabase.Make, read directly to see
        /// what the add stored.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_team_screen";

        [Fact]
        public void ATeamAddedWithRemarksIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_team_screen", "Teams");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_19").LoadForm();
            // Add mode. The remarks are written straight to the EditText, and the code goes
            // through the set command.
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("teamRmkBox").Specific).Value = "Night crew";
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "teamCodBox", "NIGHT" } });
            // After item 1 is clicked the row is read with Npgsql rather than from the form, so
            // the check sees what was stored.
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Joins Code, U_TeamCode and U_Remarks with spaces. The expected '1 NIGHT Night
                // crew' means the screen's handler gave the first team in an empty table the Code
                // '1', while the typed NIGHT went to U_TeamCode.
                using (var read = new NpgsqlCommand(@"SELECT concat(""Code"", ' ', ""U_TeamCode"", ' ', ""U_Remarks"") FROM ""@DORBEFEN_OTEM""", db))
                    Assert.Equal("1 NIGHT Night crew", read.ExecuteScalar());
            }

            // Find mode with only the remarks filled. A match must leave the form in OK mode with
            // Code '1' loaded in the header.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("teamRmkBox").Specific).Value = "Night crew";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("1", form.DataSources.DBDataSources.Item("@DORBEFEN_OTEM").GetValue("Code", 0).Trim());
        }

        [Fact]
        public void AFoundTeamShowsItsChargehandsAndMembersNames()
        {
            FreshDatabase.Make("sbo_test_team_names", "Teams");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_team_names"))
            {
                db.Open();
                // Team T1's chargehand is employee 1 and its one member line is employee 2. So
                // chhFulBox should show 'Anna Berg', and the first member row should show 'Bob
                // Stone' split over the first and last name columns.
                new NpgsqlCommand(@"INSERT INTO ""OHEM"" (""empID"", ""firstName"", ""lastName"") VALUES (1, 'Anna', 'Berg'), (2, 'Bob', 'Stone');
                    INSERT INTO ""@DORBEFEN_OTEM"" (""Code"", ""Name"", ""U_TeamCode"", ""U_TeamChargehandId"") VALUES ('1', '1', 'T1', 1);
                    INSERT INTO ""@DORBEFEN_TEM1"" (""Code"", ""LineId"", ""U_TeamCode"", ""U_EmpId"") VALUES ('1', 1, 'T1', 2)", db).ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_19").LoadForm();
            // Find mode, looking the team up by the T1 typed into teamCodBox.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("teamCodBox").Specific).Value = "T1";
            form.Items.Item("1").Click();
            var members = (Gui.Matrix)form.Items.Item("teamMemMtx").Specific;
            Assert.Equal("Anna Berg", ((Gui.EditText)form.Items.Item("chhFulBox").Specific).Value);
            // Matrix row 1 is the team's only member line. Its first and last name cells are
            // joined with a space for the comparison.
            Assert.Equal("Bob Stone", ((Gui.EditText)members.GetCellSpecific("fstNamCol", 1)).Value + " " + ((Gui.EditText)members.GetCellSpecific("lstNamCol", 1)).Value);
        }
    }
}
