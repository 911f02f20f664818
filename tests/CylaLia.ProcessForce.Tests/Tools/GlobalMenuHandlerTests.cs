// The add-on's global menu handler (ProcessForceMenuEventHandler, every form): its restore entries, which no menu
// file adds (added here as the client would hold them), and the form settings screen (998) that its "5890" flag locks.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Tools
{
    /// <summary>
    /// Each restore test makes its own database with FreshDatabase.Make, seeds it through a DI
    /// recordset and adds only the menu entry it fires. It disconnects in finally, so a failing
    /// assert still closes the company.
    /// </summary>
    public class GlobalMenuHandlerTests
    {
        /// <summary>
        /// Connects the client and makes the register calls. It then adds one entry per uid under
        /// FatherUID 4352, labelled with the uid itself; with no uids it loads an empty add action.
        /// Being internal static, it can be called from other test classes in the assembly.
        /// </summary>
        internal static Gui.Application Start(params string[] menuUids)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\">";
            foreach (string uid in menuUids)
                menus += "<Menu UniqueID=\"" + uid + "\" FatherUID=\"4352\" String=\"" + uid + "\"/>";
            menus += "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            return application;
        }

        /// <summary>
        /// DoQuery in the for initializer runs once, then EoF and MoveNext walk the rows. The first
        /// field of each row is collected as a string in the query's order, and an empty result
        /// gives an empty list.
        /// </summary>
        static List<string> Column(Recordset rs, string sql)
        {
            var values = new List<string>();
            for (rs.DoQuery(sql); !rs.EoF; rs.MoveNext())
                values.Add(rs.Fields.Item(0).Value.ToString());
            return values;
        }

        [Fact]
        public void RestoreItemDetailsAnsweredYesGivesEveryItemNewItemDetails()
        {
            Company company = FreshDatabase.Make("sbo_test_tools_idt", "ItemDetails", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Several statements in one DoQuery: RA gets item details record 9 with remark
                // 'old' and a line R1, while RB gets none.
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('RA', 'A'), ('RB', 'B'); " +
                    "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Remarks\") VALUES ('9', '9', 'RA', 'old'); " +
                    "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\") VALUES ('9', 1, 'R1')");
                Gui.Application application = Start("DORBEFEN_RestIDT");
                // The client gets the command "answer 1" before the menu is activated, because the
                // restore runs inside ActivateMenuItem and the asserts follow straight after it.
                // The test name reads this answer as Yes.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetMethod("Dispatch", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { "answer 1" });
                application.ActivateMenuItem("DORBEFEN_RestIDT");

                // Afterwards each item has exactly one record with no remark: RA's 'old' is gone
                // and RB has gained one, giving RA| and RB|.
                Assert.Equal(new[] { "RA|", "RB|" }, Column(rs, "SELECT \"U_ItemCode\" || '|' || COALESCE(\"U_Remarks\", '') FROM \"@DORBEFEN_OIDT\" ORDER BY \"U_ItemCode\""));
                // Line R1 of record 9 is removed, and the new records come with no lines.
                Assert.Empty(Column(rs, "SELECT \"Code\" FROM \"@DORBEFEN_IDT1\""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void RestoreAdditionalBatchDetailsGivesTheClientsBatchesTheirDetails()
        {
            Company company = FreshDatabase.Make("sbo_test_tools_adb", "AdditionalBatchDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // One OBTN batch for item BA, while OABT starts empty.
                rs.DoQuery("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'BA', 1, 'LOT-1')");
                Gui.Application application = Start("DORBEFEN_RestADB");
                application.ActivateMenuItem("DORBEFEN_RestADB");

                // Exactly one details row results, for the single batch's item BA.
                Assert.Equal(new[] { "BA" }, Column(rs, "SELECT \"U_ItemCode\" FROM \"@DORBEFEN_OABT\""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void RestoreResourceCalendarsGivesAResourceWithoutOneItsCalendar()
        {
            Company company = FreshDatabase.Make("sbo_test_tools_rcl", "Resources", "Calendars");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Two resources: RS-A already has a calendar and RS-B has none.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\") VALUES ('1', '1', 'RS-A'), ('2', '2', 'RS-B'); " +
                    "INSERT INTO \"@DORBEFEN_ORCL\" (\"Code\", \"Name\", \"U_ResourceCode\") VALUES ('1', '1', 'RS-A')");
                Gui.Application application = Start("DORBEFEN_RestRCL");
                application.ActivateMenuItem("DORBEFEN_RestRCL");

                // RS-A appears only once, so its existing calendar is not duplicated and only
                // RS-B's is added.
                Assert.Equal(new[] { "RS-A", "RS-B" }, Column(rs, "SELECT \"U_ResourceCode\" FROM \"@DORBEFEN_ORCL\" ORDER BY \"U_ResourceCode\""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void FormSettingsOpenedFromAnAddOnScreenLockItsButtonOnce()
        {
            Gui.Application application = Start();
            // A form of type DORBEFEN_PFM is added and is active when menu 5890 fires; the test
            // treats it as the add-on screen the settings are opened from.
            string xml = "<Application><forms><action type=\"add\">" +
                "<form uid=\"PFM\" FormType=\"DORBEFEN_PFM\"/>" +
                "</action></forms></Application>";
            application.LoadBatchActions(ref xml);
            // Each activation leaves a new active form, and the first one is kept so it can be
            // checked after the second.
            application.ActivateMenuItem("5890");
            Gui.Form first = application.Forms.ActiveForm;
            application.ActivateMenuItem("5890");

            // Only the first settings form has item 234000004 disabled; the second keeps it
            // enabled, which is the "once" in the test name.
            Assert.False(first.Items.Item("234000004").Enabled);
            Assert.True(application.Forms.ActiveForm.Items.Item("234000004").Enabled);
        }
    }
}
