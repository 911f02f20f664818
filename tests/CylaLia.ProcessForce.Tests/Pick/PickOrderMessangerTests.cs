/*
 * Seeds a posting period and two numbering series that share its indicator, then saves a pick
 * order through the API and loads it on the pick order form in find mode. A right-click handler on
 * the required items matrix opens the data window through the goods issue menu. Setting the
 * window's posting date inside the seeded period must switch both series data sources to the
 * seeded series.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick documents' data window (form type DORBEFEN_DCF, handler PickOrderMessangerEventHandler), opened by
    /// a production pick order's goods issue entry: a new posting date takes the goods issue's and the journal
    /// entry's series of the posting period holding that date (their period indicator).
    /// </summary>
    public class PickOrderMessangerTests
    {
        /// <summary>
        /// Looks up the client's non-public command runner on every call and passes the arguments
        /// to it as a list.
        /// </summary>
        static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        [Fact]
        public void ANewPostingDateTakesTheSeriesOfItsPeriod()
        {
            // A database of its own keeps the seeded period and series out of other tests.
            const string database = "sbo_test_pick_pomsg";
            FreshDatabase.Make(database, "PickOrder");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                // Period 901 spans all of 2031, and series 960 and 930 both carry its indicator,
                // which links them to that period.
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""OFPR"" (""AbsEntry"", ""Code"", ""Name"", ""F_RefDate"", ""T_RefDate"", ""Indicator"") VALUES (901, '2031', '2031', '2031-01-01', '2031-12-31', 'Y2031');
                    INSERT INTO ""NNM1"" (""Series"", ""SeriesName"", ""ObjectCode"", ""Indicator"") VALUES (960, 'GI2031', '60', 'Y2031'), (930, 'JE2031', '30', 'Y2031')", db))
                    insert.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The order is saved through the API before the form opens, so find mode can load it
            // by its number.
            var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
            order.RequiredItems.Add();
            order.RequiredItems.U_ItemCode = "PO-A";
            order.RequiredItems.U_DocType = "60";
            order.RequiredItems.U_BaseType = "999000001";
            order.RequiredItems.U_BaseEntry = 7;
            order.RequiredItems.U_PlannedQty = 3;
            Assert.True(order.Add() == 0, order.ErrorDescription);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            // Menu 1281 puts the form in find mode; typing the number and clicking "1" loads the
            // saved order.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = order.DocNum.ToString();
            form.Items.Item("1").Click();
            // The handler acts only before the action and only for this form; it sets bubble to
            // true so the click goes on, and it opens the window through the menu.
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    application.ActivateMenuItem("DORBEFEN_PickListAddGIssueDocumentMOR");
            };
            // A right click on row 1 of the item code column raises the handler above.
            Run(application, "rclick", form.UniqueID, "porRqIMtx", "rqIItCCol", "1");
            Gui.Form window = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DCF", window.TypeEx);
            // The series is checked to differ before the date change, so the later asserts show
            // that the date caused the switch.
            Assert.NotEqual("960", window.DataSources.UserDataSources.Item("DSerDS").ValueEx);

            // 15 March 2031 falls inside period 901's range.
            Run(application, "set", window.UniqueID, "_DDate", "20310315");

            Assert.Equal("960", window.DataSources.UserDataSources.Item("DSerDS").ValueEx);
            Assert.Equal("930", window.DataSources.UserDataSources.Item("jSerDS").ValueEx);
        }
    }
}
