// The manufacturing order screen (form DORBEFEN_ManufacOrd) on a database of its own: a right click on a
// saved order offers the entries its context menu initializer enables for the order's status.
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class ManufacturingOrderContextMenuTests
    {
        /// <summary>
        /// Shared by the database setup and the direct Npgsql connection that rewrites the order's
        /// status, so both reach the same database.
        /// </summary>
        const string Database = "sbo_test_manufacturingorder_menu";

        [Fact]
        public void ARightClickOnAReleasedOrderOffersItsIssueForProduction()
        {
            FreshDatabase.MakeWithUserFields(Database, new[] { "OITB" }, "ManufacturingOrder", "ItemDetails", "Configuration", "ManufacturingRelations");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            // An order is added through the header data source. The loop below finds it again as
            // DocEntry 1.
            header.SetValue("U_ItemCode", 0, "MO-BREAD");
            header.SetValue("U_Revision", 0, "R1");
            header.SetValue("U_Quantity", 0, "12");
            form.Items.Item("1").Click();

            var offered = new List<string>();
            // Before a right click on this form goes ahead, records every top-level menu UID and
            // each submenu as parent/child, one level deep. Bubble stays true so the click still
            // proceeds.
            Gui.RightClickEventHandler look = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // After-action events and clicks on other forms are ignored, so each status gets a
                // single snapshot.
                if (!info.BeforeAction || info.FormUID != form.UniqueID) return;
                for (int i = 0; i < form.Menu.Count; i++)
                {
                    var entry = form.Menu.Item(i);
                    offered.Add(entry.UID);
                    for (int j = 0; j < entry.SubMenus.Count; j++) offered.Add(entry.UID + "/" + entry.SubMenus.Item(j).UID);
                }
            };
            application.RightClickEvent += look;
            var seen = new Dictionary<string, List<string>>();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            foreach (var status in new[] { "NS", "RL" })
            {
                // The status is written straight into the table with no WHERE, which reaches the
                // one order there. The order is then found again so the form reads the new status.
                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
                {
                    db.Open();
                    using (var update = new NpgsqlCommand(@"UPDATE ""@DORBEFEN_OMOR"" SET ""U_Status"" = @s", db))
                    {
                        update.Parameters.AddWithValue("s", status);
                        update.ExecuteNonQuery();
                    }
                }
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
                form.Items.Item("1").Click();
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                // Cleared before each right click, so the copy stored for each status holds only
                // that click's entries.
                offered.Clear();
                // Plays a right click on the docEntry field through the non-public command runner.
                // This raises the RightClickEvent that the handler above listens to.
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "docEntry" } });
                seen[status] = new List<string>(offered);
            }
            // Unhooked so the handler stops collecting once the statuses are checked.
            application.RightClickEvent -= look;

            // Issue for and receipt from production (under the pick and pack submenu) only once the order is released.
            Assert.DoesNotContain("DORBEFEN_SUBPickPack/DORBEFEN_forProd", seen["NS"]);
            Assert.Contains("DORBEFEN_SUBPickPack/DORBEFEN_forProd", seen["RL"]);
            Assert.Contains("DORBEFEN_SUBPickPack/DORBEFEN_fromProd", seen["RL"]);
            // The semi-products entry is already offered for a not-started order, so the menu does
            // hold entries before release.
            Assert.Contains("DORBEFEN_MOR_SemiProducts", seen["NS"]);
        }
    }
}
