using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The release maintenance orders screen (menu DORBEFEN_RelMainOrders): an order ticked in its list
    /// is moved from the chosen status to the new one by the Change Status button. The list's own
    /// query text (ReleaseMaintenanceOrdersResources) is not in the repository, so the row is put into
    /// the list's data table as that load would, and the button is enabled as the load does.
    /// </summary>
    public class ReleaseMaintenanceOrdersStatusTests
    {
        [Fact]
        public void ATickedOrderIsMovedToTheNewStatus()
        {
            FreshDatabase.Make("sbo_test_pm_relmo", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Schedule", "CommonMasterData.Class", "CommonMasterData.Category");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            IMaintenanceOrder order = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            order.U_MOStatus = MaintenanceOrderStatus.NotScheduled;
            Assert.True(order.Add() == 0, order.ErrorDescription);
            int docEntry = order.DocEntry;

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_RelMainOrders").LoadForm();
            Assert.True(messages.Count == 0, string.Join(" | ", messages));
            Gui.DataTable orders = form.DataSources.DataTables.Item("MOrdersDt");
            orders.Rows.Add(1);
            orders.SetValue("MoDocEntry", 0, docEntry.ToString());
            orders.SetValue("MoStatus", 0, "NS");
            orders.SetValue("Update", 0, "Y");
            ((Gui.Matrix)form.Items.Item("MainOrdMtx").Specific).LoadFromDataSourceEx(true);
            form.DataSources.UserDataSources.Item("ChStatFrom").ValueEx = "NS";
            form.DataSources.UserDataSources.Item("ChStatTo").ValueEx = "RL";
            form.Items.Item("ChgStBtn").Enabled = true;
            form.Items.Item("ChgStBtn").Click();

            IMaintenanceOrder stored = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            Assert.Equal(0, stored.GetByKey(docEntry));
            Assert.True(MaintenanceOrderStatus.Released == stored.U_MOStatus, string.Join(" | ", messages));
        }
    }
}
