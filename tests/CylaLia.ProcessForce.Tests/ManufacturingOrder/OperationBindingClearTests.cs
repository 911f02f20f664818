/*
 * Binds one component to an operation through the screen's add button and checks that it is bound.
 * It then presses the clear button and checks that both the order's filled input/output rows and
 * the selected inputs table are empty. The order reaches the screen through FormDataHolder under
 * "udo", and the chosen operation is row 0 of OBOpGrd, which both buttons read.
 */
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The operation binding screen's clear button (ClrInBtn): the inputs bound to the chosen operation are unbound from
    /// the order again and its selected inputs grid is emptied.
    /// </summary>
    public class OperationBindingClearTests
    {
        [Fact]
        public void ClearUnbindsTheOperationsInputs()
        {
            FreshDatabase.Make("sbo_test_manufacturingorder_opbind2", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();
            // The pause gives the form's initializer time to finish before the test fills the
            // form's tables.
            System.Threading.Thread.Sleep(300);

            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.Items.U_LineNum = 1;
            order.Items.U_ItemCode = "MOB-A";
            order.Items.U_Sequence = 10;
            order.Items.U_Result = 8;
            FormDataHolder.SetResource(form.UniqueID, "udo", order);
            Gui.DataTable operations = form.DataSources.DataTables.Item("OBOpDT");
            operations.Rows.Add(1);
            operations.SetValue("U_RtgOprCode", 0, 1);
            operations.SetValue("U_OprCode", 0, "OP10");
            ((Gui.Grid)form.Items.Item("OBOpGrd").Specific).Rows.SelectedRows.Add(0);
            object handler = ItemEventRegister.GetProperEvent("DORBEFEN_MOROpBind");
            // LoadInOutItems fills the offered inputs grid for operation row 0; its row 0 is then
            // selected for the add button.
            handler.GetType().GetMethod("LoadInOutItems").Invoke(handler, new object[] { form, order, 0 });
            ((Gui.Grid)form.Items.Item("OBInptGrd").Specific).Rows.SelectedRows.Add(0);
            form.Items.Item("AddInBtn").Click();
            // Exactly one bound row before the clear, so the empty result below is the clear's
            // doing.
            Assert.Single(order.RoutingOperationInputOutput.Where(l => l.IsRowFilled()));

            form.Items.Item("ClrInBtn").Click();

            Assert.Empty(order.RoutingOperationInputOutput.Where(l => l.IsRowFilled()));
            Assert.Equal(0, form.DataSources.DataTables.Item("OBSelIN").Rows.Count);
            form.Close();
        }
    }
}
