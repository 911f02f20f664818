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
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The close manufacturing orders screen (DORBEFEN_MORC) opened from its selection criteria's OK,
    /// behind the licence check, on a database of its own with 001's order and resource tables: it
    /// lists the orders of the statuses chosen (the finished one, not the released one); closing a
    /// listed order is CloseManufacturingOrdersScreenTests'.
    /// </summary>
    public class CloseManufacturingOrdersListTests
    {
        [Fact]
        public void TheFinishedOrdersChosenAreListed()
        {
            FreshDatabase.Make("sbo_test_scheduling_morc", "ManufacturingOrder", "Resources");
            AddOrder("MORC-F", ManufacturingOrderStatus.Finished);
            AddOrder("MORC-R", ManufacturingOrderStatus.Released);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORCSC").LoadForm();
            criteria.DataSources.UserDataSources.Item("finished").ValueEx = "Y";
            criteria.Items.Item("ok").Click();

            Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORC");
            Gui.DataTable orders = form.DataSources.DataTables.Item("morDT");
            Assert.Equal(new[] { "MORC-F FI Y" }, Enumerable.Range(0, orders.Rows.Count)
                .Select(i => $"{orders.GetValue("U_ItemCode", i)} {orders.GetValue("U_Status", i)} {orders.GetValue("Finish", i)}").ToArray());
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
