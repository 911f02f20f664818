// The inspection reading screen's aspect point list (InspectionReadingEventHandler): a data selector with the
// reading item's aspect points; the point picked and its unit go into the reading.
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
    public class InspectionReadingAspectPointPickTests
    {
        [Fact]
        public void ThePickedAspectPointAndItsUnitGoIntoTheReading()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_irpick", "PlantMaintenance", "CommonMasterData");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('PUMP', 'PUMP')");
            // Item PUMP gets two aspect points in LineId order: AP-IN with unit BAR and AP-OUT
            // with unit C.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT6\" (\"Code\", \"LineId\", \"U_AspectPointId\", \"U_Description\", \"U_Uom\") VALUES " +
                "('PUMP', 1, 'AP-IN', 'Inlet', 'BAR'), ('PUMP', 2, 'AP-OUT', 'Outlet', 'C')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The finally disconnects the company even when the selector does not open or an
            // assert fails.
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InspRead").LoadForm();
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OIRD");
                // The item code and checkpoint type are written straight into the header data
                // source, firing no item events, before the aspect point list is opened.
                header.SetValue("U_MICode", 0, "PUMP");
                header.SetValue("U_CheckpointType", 0, "IN");
                // Choosing on AspPntTbx opens the data selector, which becomes the active form;
                // its type is checked before its grid is used.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "AspPntTbx", "PUMP" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // Pressing grid row 1 and then selectBtn picks a point. The expected AP-OUT and C
                // show that row 1 holds the second aspect point, Outlet.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                // The point's id and its unit both come from the same MIT6 row and are trimmed
                // before they are compared.
                Assert.Equal("AP-OUT", header.GetValue("U_AspectPointId", 0).Trim());
                Assert.Equal("C", header.GetValue("U_UoM", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
