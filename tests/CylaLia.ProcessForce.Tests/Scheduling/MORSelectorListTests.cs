using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The MOR selector screen (DORBEFEN_MORSS) opened from its selection criteria's OK, behind the
    /// licence check, on a database of its own with 001's order, resource and configuration tables:
    /// it lists the orders of the statuses chosen (the started one, not the released one), their
    /// ticks as the configuration's default for listed orders gives them, and knows its opener.
    /// </summary>
    public class MORSelectorListTests
    {
        [Fact]
        public void TheStartedOrdersChosenAreListed()
        {
            FreshDatabase.Make("sbo_test_scheduling_morss", "ManufacturingOrder", "Resources", "Configuration");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_scheduling_morss"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_DflCbMor"" = 'N'", db))
                    fill.ExecuteNonQuery();
            }
            AddOrder("MORSS-S", ManufacturingOrderStatus.Started);
            AddOrder("MORSS-R", ManufacturingOrderStatus.Released);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            criteria.DataSources.UserDataSources.Item("started").ValueEx = "Y";
            criteria.Items.Item("ok").Click();

            Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSS");
            Gui.DataTable orders = form.DataSources.DataTables.Item("morDT");
            Assert.Equal(new[] { "MORSS-S ST N" }, Enumerable.Range(0, orders.Rows.Count)
                .Select(i => $"{orders.GetValue("U_ItemCode", i)} {orders.GetValue("U_Status", i)} {orders.GetValue("Close", i)}").ToArray());
            Assert.Equal(criteria.UniqueID, form.DataSources.UserDataSources.Item("parentUid").ValueEx);
        }

        private static void AddOrder(string itemCode, ManufacturingOrderStatus status)
        {
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = itemCode;
            order.U_Quantity = 5;
            order.U_Status = status;
            Assert.Equal(0, order.Add());
        }
    }
}
