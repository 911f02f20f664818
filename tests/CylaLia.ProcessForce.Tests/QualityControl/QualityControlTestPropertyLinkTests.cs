/*
 * Adds a QC test on the screen, writes a result line naming property PH straight into its table,
 * finds the test again by its remark and follows the link on that line's property column. The
 * link's effect is measured only by counting before-action menu events for DORBEFEN_49, through a
 * handler attached for the test's duration.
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
    /// The QC test screen (menu DORBEFEN_OQCT): the link arrow of a test result line's property opens the
    /// test property screen (its menu entry DORBEFEN_49, whose licence check the stand-in licence server
    /// refuses) for the property the line names.
    /// </summary>
    public class QualityControlTestPropertyLinkTests
    {
        /// <summary>
        /// Names the same database that FreshDatabase.Make creates in the test below.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_prplink";

        /// <summary>
        /// Opens a new connection for each statement and disposes it afterwards, so no connection
        /// is left open between statements.
        /// </summary>
        private static void Sql(string sql)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var command = new NpgsqlCommand(sql, db))
                    command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ThePropertyLinkOpensTheTestPropertyScreen()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_prplink", "QualityControl.QualityControlTest", "QualityControl.TestProperty");
            Sql(@"INSERT INTO ""@DORBEFEN_OTPR"" (""Code"", ""Name"", ""U_TestPrpCode"") VALUES ('7', '7', 'PH')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The DORBEFEN_49 menu entry is added under menu 4352 so a menu event for it can be
            // raised and counted.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_49\" FatherUID=\"4352\" String=\"Test Property\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int asked = 0;
            Gui.MenuEventHandler count = (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                // bubble stays true so the event goes on; only the before-action phase of
                // DORBEFEN_49 is counted, so one link counts once.
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_49")
                    asked++;
            };
            application.MenuEvent += count;
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Link 1";
                form.Items.Item("1").Click();
                // The line is written after the test is saved, so the form shows it only once the
                // find below reloads the test; the SELECT adds it to every saved test, and only
                // one exists here.
                Sql(@"INSERT INTO ""@DORBEFEN_QCT1"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_PrpCode"") SELECT ""DocEntry"", 1, 1, 'PH' FROM ""@DORBEFEN_OQCT""");
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Link 1";
                form.Items.Item("1").Click();

                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "QctTsRMtx", "prpCodCol", "1" } });

                // Exactly one before-action event shows the link asked for the test property
                // screen once.
                Assert.Equal(1, asked);
            }
            finally
            {
                // The handler is removed in finally so it counts no events after this test.
                application.MenuEvent -= count;
            }
        }
    }
}
