// The resource screen (menu DORBEFEN_12, form DORBEFEN_Resource): the issue bin box (wBhsCod, list
// DORBEFEN_Bin) offers only the bins of the resource's issue warehouse and does not open for a warehouse
// without bins; the bin picked becomes the resource's issue bin (U_BinAbs), the receipt bin box (RBwhsCod,
// DORBEFEN_RBin) likewise by the receipt warehouse (ResourceEventHandler.LookupsAndSelection, .ChooseFromListAfter).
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

namespace CylaLia.ProcessForce.Tests.Resources
{
    public class ResourceBinPickTests
    {
        private static void Run(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void TheBinListsOfferTheBinsOfTheResourcesWarehousesAndThePickIsItsBin()
        {
            Company company = FreshDatabase.Make("sbo_test_resources_rscbin", "Resources");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('WB', 'Bins', 'Y'), ('WR', 'Receipts', 'Y'), ('WN', 'No bins', 'N'); " +
                "INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (21, 'WB-A', 'WB'), (22, 'WB-B', 'WB'), (31, 'WR-A', 'WR')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            try
            {
                // The resource's warehouses, as a stored resource brings them.
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC");
                header.SetValue("U_WhsCode", 0, "WB");
                header.SetValue("U_RWhsCode", 0, "WN");

                // A bin of another warehouse is not in the issue bin list.
                Run(application, "choose", form.UniqueID, "wBhsCod", "31");
                Assert.NotEqual("31", header.GetValue("U_BinAbs", 0).Trim());

                Run(application, "choose", form.UniqueID, "wBhsCod", "22");
                Assert.Equal("22", header.GetValue("U_BinAbs", 0).Trim());

                // The receipt warehouse has no bins: its bin list does not open.
                Run(application, "choose", form.UniqueID, "RBwhsCod", "31");
                Assert.NotEqual("31", header.GetValue("U_RBinAbs", 0).Trim());

                header.SetValue("U_RWhsCode", 0, "WR");
                Run(application, "choose", form.UniqueID, "RBwhsCod", "31");
                Assert.Equal("31", header.GetValue("U_RBinAbs", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
