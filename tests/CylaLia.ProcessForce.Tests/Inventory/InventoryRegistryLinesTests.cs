// The inventory registry screen (menu DORBEFEN_OIRG): a right click on its empty lines matrix puts the cursor there,
// Data > Add Row adds a line each time, and the two lines typed are saved with the registry and found with it.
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

namespace CylaLia.ProcessForce.Tests.Inventory
{
    public class InventoryRegistryLinesTests
    {
        [Fact]
        public void TwoLinesAddedWithDataAddRowAreSavedAndFound()
        {
            Company company = FreshDatabase.Make("sbo_test_invregistry_lines", "InventoryRegister");
            try
            {
                var user = new ClientUser();
                Gui.Application application = user.Application;
                void Act(params string[] args) => user.Do(args);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OIRG").LoadForm();
                Act("menu", "1282");
                Act("set", form.UniqueID, "DocDate", "20240115");
                Act("rclick", form.UniqueID, "linesMtx");
                foreach (string row in new[] { "1", "2" })
                {
                    Act("menu", "1292");
                    Act("cell", form.UniqueID, "linesMtx", "ItemCode", row, "FG0" + row);
                    Act("cell", form.UniqueID, "linesMtx", "Quantity", row, row);
                }
                Act("press", form.UniqueID, "1");
                Act("menu", "1281");
                Act("set", form.UniqueID, "DocNum", "1");
                Act("press", form.UniqueID, "1");

                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IRG1");
                Assert.Equal("FG01 FG02", lines.GetValue("U_ItemCode", 0).Trim() + " " + lines.GetValue("U_ItemCode", 1).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
