// The licence plate group, reason group and reason code screens, on a database with their 001 tables
// installed: two records typed in and added, the first found again by its code. A reason code's group
// is the code of the reason group picked from its list.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.CommonMasterData
{
    public class ReasonAndLicencePlateGroupScreensTests
    {
        /// <summary>
        /// Open sets this field and Run reads it, so no test may call Run before Open.
        /// </summary>
        private static Gui.Application application;

        /// <summary>
        /// Invokes the client's static non-public command runner by reflection, passing the stored
        /// application, the command word and its arguments as a List&lt;string&gt;.
        /// </summary>
        private static void Run(string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        /// <summary>
        /// Connects to the client, registers the add-on's events and loads the screen of the given
        /// menu entry. It then activates menu item 1282, so every form returned has had that entry
        /// run after loading.
        /// </summary>
        private static Gui.Form Open(string menu)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            application.ActivateMenuItem("1282");
            return form;
        }

        /// <summary>
        /// Builds one string from every row of the table: each row's columns are joined with
        /// spaces, and rows with ", " in Code order. For the groups G1 and G2 this gives "G1 Group
        /// G1, G2 Group G2". An empty table yields a null value, and ToString then gives an empty
        /// string. Table and column names are pasted into the SQL, so columns must come already
        /// quoted.
        /// </summary>
        private static string Rows(Company company, string table, string columns)
        {
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("SELECT string_agg(concat_ws(' ', " + columns + "), ', ' ORDER BY \"Code\") FROM \"@" + table + "\"");
            return rs.Fields.Item(0).Value.ToString();
        }

        /// <summary>
        /// The two cases differ in menu entry, table namespace, table, the code and name columns
        /// read back, and the item that holds the name. Both screens share the code item
        /// GrpCodeTxt.
        /// </summary>
        [Theory]
        [InlineData("DORBEFEN_20", "LicencePlate", "DORBEFEN_OLPG", "\"U_LplGrpCode\", \"U_LplGrpName\"", "GrpNameTxt")]
        [InlineData("DORBEFEN_80", "ReasonGroups", "DORBEFEN_ORSGRP", "\"U_ReasonGrpCode\", \"U_ReasonGrpDesc\"", "GrpDescTxt")]
        public void TwoGroupsAreAddedAndTheFirstIsFound(string menu, string tables, string table, string columns, string nameItem)
        {
            // The database name is built from the table, e.g. DORBEFEN_OLPG gives
            // sbo_test_masterdata_dorbefen_olpg, so the two cases never share a database.
            Company company = FreshDatabase.Make("sbo_test_masterdata_" + table.ToLowerInvariant(), tables);
            try
            {
                Gui.Form form = Open(menu);
                // Each pass sets code and name and presses item 1. The same form takes the second
                // group without being reopened.
                foreach (string code in new[] { "G1", "G2" })
                {
                    Run("set", form.UniqueID, "GrpCodeTxt", code);
                    Run("set", form.UniqueID, nameItem, "Group " + code);
                    Run("press", form.UniqueID, "1");
                }
                Assert.Equal("G1 Group G1, G2 Group G2", Rows(company, table, columns));
                // Menu item 1281 is activated, G1 is set and item 1 pressed. The name item then
                // showing "Group G1" proves the first record was loaded back onto the form.
                application.ActivateMenuItem("1281");
                Run("set", form.UniqueID, "GrpCodeTxt", "G1");
                Run("press", form.UniqueID, "1");
                Assert.Equal("Group G1", ((Gui.EditText)form.Items.Item(nameItem).Specific).Value);
            }
            finally
            {
                // The Company from FreshDatabase.Make is disconnected even when an assertion
                // fails.
                company.Disconnect();
            }
        }

        [Fact]
        public void TwoReasonCodesAreAddedWithThePickedGroupsAndTheFirstIsFound()
        {
            Company company = FreshDatabase.Make("sbo_test_masterdata_reasoncodes", "ReasonGroups", "ReasonCodes");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"@DORBEFEN_ORSGRP\" (\"Code\", \"Name\", \"U_ReasonGrpCode\") VALUES ('1', '1', 'MACH'), ('2', '2', 'MAT')");
                // The groups are keyed '1' and '2', with group codes MACH and MAT. R1 picks key 1
                // and must be stored with MACH; R2 picks key 2 and gets MAT.
                Gui.Form form = Open("DORBEFEN_79");
                foreach (string code in new[] { "1", "2" })
                {
                    Run("set", form.UniqueID, "RsnCodeTxt", "R" + code);
                    Run("choose", form.UniqueID, "RsnGrpTxt", code);
                    Run("press", form.UniqueID, "1");
                }
                Assert.Equal("R1 MACH, R2 MAT", Rows(company, "DORBEFEN_ORSCD", "\"U_ReasonCode\", \"U_ReasonGroup\""));
                application.ActivateMenuItem("1281");
                Run("set", form.UniqueID, "RsnCodeTxt", "R1");
                Run("press", form.UniqueID, "1");
                // After the find by R1, the group box shows the stored MACH, not the key 1 that
                // was picked.
                Assert.Equal("MACH", ((Gui.EditText)form.Items.Item("RsnGrpTxt").Specific).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AReasonCodeIsAddedWithADescriptionLongerThanItsCode()
        {
            // No group rows are inserted and none is picked, so the record is added with only its
            // code and description.
            Company company = FreshDatabase.Make("sbo_test_masterdata_reasondesc", "ReasonGroups", "ReasonCodes");
            try
            {
                Gui.Form form = Open("DORBEFEN_79");
                Run("set", form.UniqueID, "RsnCodeTxt", "R1");
                Run("set", form.UniqueID, "RsnDescTxt", "Scratched surface");
                Run("press", form.UniqueID, "1");
                // The 17-character description must come back in full next to the 2-character
                // code.
                Assert.Equal("R1 Scratched surface", Rows(company, "DORBEFEN_ORSCD", "\"U_ReasonCode\", \"U_ReasonDesc\""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
