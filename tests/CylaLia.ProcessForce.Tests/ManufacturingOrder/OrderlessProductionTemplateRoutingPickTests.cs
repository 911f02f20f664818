// The orderless production template screen (menu DORBEFEN_OlProdTepl): a line's routing list (DORBEFEN_ORTG
// on the routing column rtcol) opens on a header line (item type HR) only, offering the routings its bill
// of materials holds (@DORBEFEN_BOM11); the routing picked becomes the line's U_RtgCode
// (OrderlessProductionTemplateEventhandler.2).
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OrderlessProductionTemplateRoutingPickTests
    {
        [Fact]
        public void AHeaderLinesRoutingListOffersItsBillsRoutingsAndThePickIsTheLinesRouting()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_oprtrtg", "OrderlessProductionTemplate", "BillOfMaterials", "Routings");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_ORTG\" (\"Code\", \"Name\", \"U_RtgCode\") VALUES ('RT1', 'RT1', 'RT1'), ('RT2', 'RT2', 'RT2'); " +
                "INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\") VALUES ('B1', 1, 'RT1')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OlProdTepl").LoadForm();
            try
            {
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PRT1");
                lines.Clear();
                lines.InsertRecord(0);
                lines.SetValue("U_ItemCode", 0, "FG");
                lines.SetValue("U_ItemType", 0, "HR");
                lines.SetValue("U_BomCode", 0, "B1");
                lines.InsertRecord(1);
                lines.SetValue("U_ItemCode", 1, "FLOUR");
                lines.SetValue("U_ItemType", 1, "IT");
                ((Gui.Matrix)form.Items.Item("Lines").Specific).LoadFromDataSource();

                // A routing the line's bill does not hold is not in the list.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Lines", "rtcol", "1", "RT2" } });
                Assert.Equal(string.Empty, lines.GetValue("U_RtgCode", 0).Trim());

                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Lines", "rtcol", "1", "RT1" } });
                Assert.Equal("RT1", lines.GetValue("U_RtgCode", 0).Trim());

                // An item line has no routing to pick.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Lines", "rtcol", "2", "RT1" } });
                Assert.Equal(string.Empty, lines.GetValue("U_RtgCode", 1).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
