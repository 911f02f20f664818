/*
 * Two maintenance orders are stored through the document API, one NotScheduled and one Released.
 * The release screen is then driven through the reflected Commands.Run verbs. Setting both status
 * bounds to NS must count only the first order, and Show Entries must list it in MOrdersDt.
 * Ticking its Update cell and pressing ChgStBtn with NS to RL must leave it stored as Released,
 * which a freshly loaded document confirms. Status bar messages are gathered so failures show what
 * the screen reported.
 */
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
    /// The release maintenance orders screen (menu DORBEFEN_RelMainOrders): the orders of the status
    /// chosen are counted in its number of entries, Show Entries lists them, and an order ticked in the
    /// list is moved from the chosen status to the new one by the Change Status button.
    /// </summary>
    public class ReleaseMaintenanceOrdersStatusTests
    {
        [Fact]
        public void ATickedOrderIsMovedToTheNewStatus()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_relmo", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Schedule", "CommonMasterData.Class", "CommonMasterData.Category");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Each status bar message is stored as its type followed by its text. The list is the
            // failure text of two assertions, and after Show Entries it must be empty.
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            // Add returns 0 on success. Otherwise ErrorDescription becomes the assertion message.
            // The DocEntry is kept to find this order in the list and to reload it.
            IMaintenanceOrder order = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            order.U_MOStatus = MaintenanceOrderStatus.NotScheduled;
            Assert.True(order.Add() == 0, order.ErrorDescription);
            int docEntry = order.DocEntry;
            // The second order is Released, outside the NS to NS range. It must not be counted, so
            // the entry count is "1", not "2".
            IMaintenanceOrder other = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            other.U_MOStatus = MaintenanceOrderStatus.Released;
            Assert.True(other.Add() == 0, other.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_RelMainOrders").LoadForm();
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MOStFrCbx", "NS" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MOStToCbx", "NS" } });
            // The count is checked right after the two combos are set, before Show Entries is
            // chosen.
            Assert.Equal("1", ((Gui.EditText)form.Items.Item("NoOfEntTbx").Specific).Value);
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "ShwEntCbx", "Y" } });
            Assert.True(messages.Count == 0, string.Join(" | ", messages));
            Gui.DataTable orders = form.DataSources.DataTables.Item("MOrdersDt");
            Assert.Equal(1, orders.Rows.Count);
            Assert.Equal(docEntry.ToString(), orders.GetValue("MoDocEntry", 0).ToString());
            // Matrix row "1" is data table row 0, the order whose DocEntry was just checked.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "MainOrdMtx", "Update", "1", "Y" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "ChgStFrCbx", "NS" } });
            // The final assertion expects RL to store MaintenanceOrderStatus.Released.
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "ChgStToCbx", "RL" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "ChgStBtn" } });

            // A new document object is loaded by key so the status read is the stored one, not the
            // state of the object used for Add. GetByKey returns 0 when found.
            IMaintenanceOrder stored = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
            Assert.Equal(0, stored.GetByKey(docEntry));
            Assert.True(MaintenanceOrderStatus.Released == stored.U_MOStatus, string.Join(" | ", messages));
        }
    }
}
