// The forecast screen's Create button opens the generate forecast screen; items picked as its item range,
// with OK, become forecast lines: one per item revision and warehouse that keeps the item.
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

namespace CylaLia.ProcessForce.Tests.Mrp
{
    public class GenerateForecastTests
    {
        [Fact]
        public void PickedItemRangeGivesTheForecastItsLines()
        {
            Company company = FreshDatabase.Make("sbo_test_s15s15mrp_genfc", "MRP.Forecast", "ItemDetails", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('GF-ITEM', 'Generated item')");
                rs.DoQuery("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('GW', 'Generated')");
                rs.DoQuery("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\") VALUES ('GF-ITEM', 'GW')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('1', '1', 'GF-ITEM')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_ParentItemCode\", \"U_Description\", \"U_Status\") " +
                    "VALUES ('1', 1, 'R1', 'GF-ITEM', 'First', 'ACT'), ('1', 2, 'R2', 'GF-ITEM', 'Second', 'ACT')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Forecast").LoadForm();
                Do("set", form.UniqueID, "SDateTbx", "20260101");
                Do("set", form.UniqueID, "EDateTbx", "20260201");
                Do("set", form.UniqueID, "ViewCmb", "M");
                Do("press", form.UniqueID, "CreateBtn");
                string generate = form.DataSources.UserDataSources.Item("GenForm").ValueEx;
                Do("set", generate, "SelItemCmb", "I");
                Do("choose", generate, "ItemFromTbx", "GF-ITEM");
                Do("choose", generate, "ItemToTbx", "GF-ITEM");
                Do("press", generate, "1");

                Gui.DataTable rows = form.DataSources.DataTables.Item("Rows");
                Assert.Equal("GF-ITEM R1 GW", rows.GetValue("ItemCode", 0) + " " + rows.GetValue("RevCode", 0) + " " + rows.GetValue("WhsCode", 0));
                Assert.Equal("GF-ITEM R2 GW", rows.GetValue("ItemCode", 1) + " " + rows.GetValue("RevCode", 1) + " " + rows.GetValue("WhsCode", 1));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
