// The inspection results screen's aspect point filter: its selector lists the item's aspect points, or its
// parent's when the item has none, and the point picked becomes the filter's bound.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class InspectionResultsAspectPointPickTests
    {
        [Fact]
        public void AnItemWithoutAspectPointsOffersItsParents()
        {
            // The Company is used for the seed inserts and is disconnected in the finally block
            // even if an assert fails.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_irap", "PlantMaintenance", "CommonMasterData");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // PUMP has LINE as parent and no aspect points of its own. LINE has two points, and
            // FAN, which has no parent, has one. The selector must therefore show LINE's 2 rows,
            // not FAN's point and not 3 rows in all.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_ParentMICode\") VALUES ('LINE', 'LINE', ''), ('PUMP', 'PUMP', 'LINE'), ('FAN', 'FAN', '')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT6\" (\"Code\", \"LineId\", \"U_AspectPointId\", \"U_Description\") VALUES " +
                "('LINE', 1, 'AP-IN', 'Inlet'), ('LINE', 2, 'AP-OUT', 'Outlet'), ('FAN', 1, 'AP-FAN', 'Blade')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InspResults").LoadForm();
                // PUMP is set on MiCode first. The choose command that follows on AspPntFrTbx
                // opens the selector, which becomes the application's active form.
                form.DataSources.UserDataSources.Item("MiCode").ValueEx = "PUMP";
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "AspPntFrTbx", "PUMP" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // 2 is the count of LINE's points: PUMP's own list is empty, so its parent's list
                // is used.
                Assert.Equal(2, selector.DataSources.DataTables.Item(0).Rows.Count);
                // Grid row 1, then the select button. AP-OUT comes after AP-IN both by LineId and
                // by id, so row 1 is the second of the two rows.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                // The picked point ends up on the results form, not on the selector.
                Assert.Equal("AP-OUT", form.DataSources.UserDataSources.Item("AspPntFr").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
