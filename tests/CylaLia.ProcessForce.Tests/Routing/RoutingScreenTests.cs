/*
 * Tests of the routing screen, each on a fresh database. Each test connects the GUI API, hands the
 * application to ConnectionHolder, loads the UI assembly, registers events and then opens
 * DORBEFEN_13. The first test types a header, stores it, finds it again and reads @DORBEFEN_ORTG.
 * The second fills the property data source and the shown property table by hand, then calls the
 * handler's save step through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The routing screen (menu DORBEFEN_13, form DORBEFEN_Routing) on a database of its own with 001's
    /// routing object: it opens in find mode; a routing added there gets its code from the data handler
    /// and is found again by its routing code.
    /// </summary>
    public class RoutingScreenTests
    {
        [Fact]
        public void ARoutingAddedOnItsScreenIsFoundAgain()
        {
            // This database holds only the routing part.
            FreshDatabase.Make("sbo_test_rtg_screen", "Routings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_13").LoadForm();
            try
            {
                // A freshly loaded routing form must be in find mode before anything is typed.
                Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
                var messages = new List<string>();
                // Every message except success ones is kept with its type in front, so
                // Assert.Empty below fails on warnings as well as on errors.
                application.StatusBarEvent += (text, type) => { if (type != Gui.BoStatusBarMessageType.smt_Success) messages.Add(type + " " + text); };
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-A";
                ((Gui.EditText)form.Items.Item("rtgNamBox").Specific).Value = "Cutting and welding";
                form.Items.Item("1").Click();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-A";
                form.Items.Item("1").Click();

                Assert.Empty(messages);
                // Finding RTG-A must land in OK mode, with the header data source holding the
                // saved name and a code that is not empty.
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                var header = form.DataSources.DBDataSources.Item("@DORBEFEN_ORTG");
                Assert.Equal("Cutting and welding", header.GetValue("U_RtgName", 0).Trim());
                Assert.NotEqual(string.Empty, header.GetValue("Code", 0).Trim());
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The property grid shows one operation's properties: writing it back (as every save does) updates
        /// that operation's property and keeps the other operation's.
        /// </summary>
        [Fact]
        public void SavingTheShownOperationsPropertiesKeepsTheOtherOperations()
        {
            FreshDatabase.Make("sbo_test_rtg_grids", "Routings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_13").LoadForm();
            try
            {
                var properties = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                // Clear empties the property data source, and each InsertRecord at Size appends.
                // The new record's index is therefore operation - 1: index 0 for operation 1 and
                // index 1 for operation 2, both with property TEMP and the remark "old".
                properties.Clear();
                for (int operation = 1; operation <= 2; operation++)
                {
                    properties.InsertRecord(properties.Size);
                    properties.SetValue("U_RtgCode", operation - 1, "RTG-A");
                    properties.SetValue("U_RtgOprCode", operation - 1, operation.ToString());
                    properties.SetValue("U_PrpCode", operation - 1, "TEMP");
                    properties.SetValue("U_Remarks", operation - 1, "old");
                }
                // The shown grid OprPrpDT holds one row, operation 2's TEMP property with the
                // remark "new". Its operation code is set as the number 2, where the data source
                // holds the text "2".
                var shown = form.DataSources.DataTables.Item("OprPrpDT");
                shown.Rows.Add();
                shown.SetValue("U_RtgCode", 0, "RTG-A");
                shown.SetValue("U_RtgOprCode", 0, 2);
                shown.SetValue("U_PrpCode", 0, "TEMP");
                shown.SetValue("U_Remarks", 0, "new");

                // SaveAllGridsToDBDataSource is a static method on RoutingEventHandler, reached by
                // reflection and called with the form and false.
                Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.Custom.Routing.RoutingEventHandler")
                    .GetMethod("SaveAllGridsToDBDataSource").Invoke(null, new object[] { form, false });

                // The size stays 2: operation 2's record takes the new remark in place, and
                // operation 1's record, which is not shown in the grid, keeps "old".
                Assert.Equal(2, properties.Size);
                Assert.Equal("old", properties.GetValue("U_Remarks", 0).Trim());
                Assert.Equal("new", properties.GetValue("U_Remarks", 1).Trim());
            }
            finally
            {
                form.Close();
            }
        }
    }
}
