// The effective and physical meter readings history screens' link handlers: a history row's reading
// document and physical item links ask for the meter reading and maintainable item screens' menu
// entries (each passes the licence check first, refused by the stand-in licence server).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// One fact runs both history form types in a loop over a single session, so both forms' menu
    /// requests go into one list and the assertion checks their combined order.
    /// </summary>
    public class MeterReadingsHistoryLinksTests
    {
        [Fact]
        public void TheHistoryRowsLinkToTheirReadingAndPhysicalItem()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_mrhlnk", "PlantMaintenance.EffectiveMeterType");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Registers the two menu entries the link handlers ask for under one parent, so
            // activating either one raises a menu event the handler below can record.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_MeterRead\" FatherUID=\"4352\" String=\"Readings\"/>" +
                "<Menu UniqueID=\"DORBEFEN_MainItem\" FatherUID=\"4352\" String=\"Items\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // Lets every menu event carry on to the program's own handlers. It records only the
            // before-action phase of entries with the DORBEFEN_ prefix, so each request appears
            // once and other menus are ignored.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };
            // Fetches the static non-public Commands.Run by reflection. Each call passes a null
            // target, the application, a command name and a list of arguments.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            foreach (var type in new[] { "DORBEFEN_EfMetReads", "DORBEFEN_PhMetReads" })
            {
                Gui.Form form = FormDispatcher.Dispatch(type).LoadForm();
                Gui.DataTable history = form.DataSources.DataTables.Item("ReadHisDt");
                history.Rows.Add();
                // Record 0 of the data table shows as matrix row 1, which is the row "1" the link
                // commands address.
                history.SetValue("DocEntry", 0, "7");
                // Only the effective readings form gets a physical item code and the second link,
                // so the physical form adds a single request.
                if (type == "DORBEFEN_EfMetReads")
                    history.SetValue("PhysicalMICode", 0, "PUMP1");
                ((Gui.Matrix)form.Items.Item("ReadHisMtx").Specific).LoadFromDataSource();
                form.Select();
                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "ReadHisMtx", "ReadingDoc", "1" } });
                if (type == "DORBEFEN_EfMetReads")
                    run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "ReadHisMtx", "PhMICode", "1" } });
            }

            // The expected order is the effective form's reading link, then its item link, then
            // the physical form's reading link.
            Assert.Equal(new[] { "DORBEFEN_MeterRead", "DORBEFEN_MainItem", "DORBEFEN_MeterRead" }, asked);
        }
    }
}
