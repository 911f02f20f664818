// The manufacturing order screen's bill of materials list (CFL_OMOR, on its bill of materials box): its
// choose-from-list handler (ManufacturingOrderEventHandler.OnChooseFromListBefore) leaves out the
// bills of phantom items, so a phantom bill cannot be picked and another bill can.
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
    public class ManufacturingOrderBillListTests
    {
        /// <summary>
        /// KIT is flagged phantom ('Y') and BREAD is not. B-KIT and B-BREAD are the bills whose
        /// U_ItemCode points at them, so the bill list can tell them apart through the item's
        /// Phantom flag.
        /// </summary>
        [Fact]
        public void TheBillListLeavesOutThePhantomItemsBills()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_bills", "ManufacturingOrder", "BillOfMaterials");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"Phantom\") VALUES ('KIT', 'Kit', 'Y'), ('BREAD', 'Bread', 'N'); " +
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('B-KIT', 'B-KIT', 'KIT'), ('B-BREAD', 'B-BREAD', 'BREAD')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // The application is published through ConnectionHolder before the UI assembly is
            // loaded and its events are registered. Every order test in these files repeats this
            // setup.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Commands.Run is static and not public, so it is reached by reflection. It takes the
            // application, a verb and that verb's argument list.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            var box = (Gui.EditText)form.Items.Item("bomCode").Specific;

            // The phantom's bill is refused by the choose-from-list handler, so the box keeps its
            // empty value.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "bomCode", "B-KIT" } });
            Assert.Equal(string.Empty, box.Value);
            // The ordinary item's bill passes the same handler and lands in the box. This shows
            // that the refusal above came from the phantom flag and not from the choose command
            // itself.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "bomCode", "B-BREAD" } });
            Assert.Equal("B-BREAD", box.Value);
            company.Disconnect();
        }
    }
}
