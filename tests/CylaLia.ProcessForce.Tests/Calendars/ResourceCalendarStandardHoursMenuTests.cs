// The resource calendar view's right-click entry "Configure Standard Hours" (ConfStdHours): it creates the
// standard hours configuration 00000001 once and opens the standard hours screen (DORBEFEN_RscCalStdHrs)
// on it; hours typed into its boxes there are saved with OK.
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

namespace CylaLia.ProcessForce.Tests.Calendars
{
    /// <summary>
    /// The single test runs the whole path on one database and leaves the created configuration in
    /// it; a count of one after two clicks is what shows the entry does not create a second
    /// configuration.
    /// </summary>
    public class ResourceCalendarStandardHoursMenuTests
    {
        /// <summary>
        /// FreshDatabase.Make builds this database and Scalar reads it back with its own Npgsql
        /// connection, so both must use this one constant.
        /// </summary>
        const string Database = "sbo_test_calendars_stdhours";

        [Fact]
        public void TheViewsStandardHoursEntryOpensTheConfigurationAndOkSavesIt()
        {
            FreshDatabase.Make(Database, "Calendars.ResourceCalendar");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The standard hours screen's own menu entry is added under FatherUID 4352 so that
            // activating it raises a menu event the handler below can count.
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"DORBEFEN_RscCalStdHrs\" FatherUID=\"4352\" String=\"Resource Calendar Standard Hours\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);

            // Only before-action events of DORBEFEN_RscCalStdHrs are counted, so each opening of
            // the screen adds one however many other menu events follow.
            int asked = 0;
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                // Bubble stays true, so the application's own handlers still process every menu
                // event.
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_RscCalStdHrs") asked++;
            };
            Gui.Form view = FormDispatcher.Dispatch("DORBEFEN_RCVW").LoadForm();
            // Two rounds: the first creates configuration 00000001, and the second must find it
            // and only open the screen again.
            for (int i = 0; i < 2; i++)
            {
                // The flag keeps ConfStdHours to at most one activation per round, on the first
                // before-action right-click of this view; right-clicks on other forms are ignored.
                bool clicked = false;
                Gui.RightClickEventHandler onRightClick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (!info.BeforeAction || clicked || info.FormUID != view.UniqueID) return;
                    clicked = true;
                    application.ActivateMenuItem("ConfStdHours");
                };
                // The handler is attached only for this round and removed after it, so the second
                // round starts with a fresh flag and no left-over handler.
                application.RightClickEvent += onRightClick;
                // Commands.Run is non-public and reached by reflection; "rclick" with the view's
                // UID and item Calendar simulates a right-click on the calendar.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "rclick", new List<string> { view.UniqueID, "Calendar" } });
                application.RightClickEvent -= onRightClick;
                Assert.True(clicked);
            }
            // Created once; each click asks for the standard hours screen (its menu entry checks the licence first).
            Assert.Equal("1", Scalar("SELECT count(*) FROM \"@DORBEFEN_ORSH\""));
            Assert.Equal(2, asked);
            view.Close();

            // The screen, opened behind the licence check, finds the configuration and OK saves changed hours.
            Gui.Form hours = FormDispatcher.Dispatch("DORBEFEN_RscCalStdHrs").LoadForm();
            // In find mode, the code written into the DB data source and a click on item 1 load
            // the saved row.
            hours.Mode = Gui.BoFormMode.fm_FIND_MODE;
            hours.DataSources.DBDataSources.Item("@DORBEFEN_ORSH").SetValue("Code", 0, "00000001");
            hours.Items.Item("1").Click();
            Gui.DBDataSource source = hours.DataSources.DBDataSources.Item("@DORBEFEN_ORSH");
            Assert.Equal("00000001", source.GetValue("Code", 0).Trim());
            // 800 is the Monday start the configuration was created with.
            Assert.Equal("800", source.GetValue("U_MondayStart", 0).Trim());
            // A three-element list is run as "set" (MonStrTbx to 730), a two-element list as
            // "press" of item 1, so the edit is made before OK.
            foreach (var action in new[] { new List<string> { hours.UniqueID, "MonStrTbx", "730" }, new List<string> { hours.UniqueID, "1" } })
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, action.Count == 3 ? "set" : "press", action });
            // Read straight from the table, so this checks what was saved, not what the form
            // shows.
            Assert.Equal("730", Scalar("SELECT \"U_MondayStart\" FROM \"@DORBEFEN_ORSH\" WHERE \"Code\" = '00000001'"));
            hours.Close();
        }

        static string Scalar(string sql)
        {
            // A new connection for each call; a null result becomes an empty string through
            // Convert.ToString.
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return System.Convert.ToString(command.ExecuteScalar());
            }
        }
    }
}
