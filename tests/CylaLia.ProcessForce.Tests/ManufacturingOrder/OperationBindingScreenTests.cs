/*
 * Each test makes a fresh database, connects the UI and registers the event handlers, then builds
 * a manufacturing order in memory whose routing input/output rows it fills by hand. The order
 * reaches the forms through FormDataHolder, under "udo" for the binding screen and "MO" for the
 * component operations dialog. Where the binding screen is used, the chosen operation is row 0 of
 * OBOpGrd, OP10 on routing operation 1. LoadInOutItems and LoadSelectedInOutItems are reached by
 * reflection on the registered handler to fill the offered and selected grids. Button clicks and
 * the Commands.Run "cell" verb then drive the handlers, and the asserts read the order and the
 * forms' data tables.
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
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order's operation binding screen (DORBEFEN_MOROpBind), opened behind the
    /// licence check: the order's components are offered for the operation chosen, and the one
    /// picked is bound to it as an input with its whole quantity; the component operations dialog
    /// writes a component's quantities split over its operations back to the order.
    /// </summary>
    public class OperationBindingScreenTests
    {
        [Fact]
        public void ThePickedComponentIsBoundToTheOperationAsInputWithItsWholeQuantity()
        {
            FreshDatabase.Make("sbo_test_mo_opbind", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();
            // The initializer resizes the form and selects its first tab on a thread of its own.
            System.Threading.Thread.Sleep(300);

            // Two component lines: flour 8 in sequence 10 and salt 0.5 in sequence 20.
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.Items.U_LineNum = 1;
            order.Items.U_ItemCode = "MOB-A";
            order.Items.U_Description = "Flour";
            order.Items.U_Sequence = 10;
            order.Items.U_Result = 8;
            order.Items.Add();
            order.Items.U_LineNum = 2;
            order.Items.U_ItemCode = "MOB-B";
            order.Items.U_Description = "Salt";
            order.Items.U_Sequence = 20;
            order.Items.U_Result = 0.5;
            // Stored under "udo" against the form's UID, where the handler methods below look for
            // the order.
            FormDataHolder.SetResource(form.UniqueID, "udo", order);
            Gui.DataTable operations = form.DataSources.DataTables.Item("OBOpDT");
            operations.Rows.Add(1);
            // Row 0 of the operations table holds routing operation 1, OP10; selecting that grid
            // row makes it the chosen operation.
            operations.SetValue("U_RtgOprCode", 0, 1);
            operations.SetValue("U_OprCode", 0, "OP10");
            ((Gui.Grid)form.Items.Item("OBOpGrd").Specific).Rows.SelectedRows.Add(0);

            object handler = ItemEventRegister.GetProperEvent("DORBEFEN_MOROpBind");
            // Called on the handler instance with operation row 0, to fill the offered inputs
            // table.
            handler.GetType().GetMethod("LoadInOutItems").Invoke(handler, new object[] { form, order, 0 });
            Gui.DataTable offered = form.DataSources.DataTables.Item("OBInptDT");
            // Each component is offered once as type IT with code, name and sequence, and with a
            // base line equal to its order line number (1 and 2).
            Assert.Equal(new[] { "IT MOB-A Flour 10 1", "IT MOB-B Salt 20 2" }, Enumerable.Range(0, offered.Rows.Count)
                .Select(i => $"{offered.GetValue("ItemType", i)} {offered.GetValue("U_ItemCode", i)} {offered.GetValue("ItemName", i)} {offered.GetValue("U_Sequence", i)} {offered.GetValue("U_BaseLine", i)}").ToArray());

            ((Gui.Grid)form.Items.Item("OBInptGrd").Specific).Rows.SelectedRows.Add(0);
            // The add button binds the selected offered row 0, which is flour.
            form.Items.Item("AddInBtn").Click();

            var bound = order.RoutingOperationInputOutput.Where(l => l.IsRowFilled()).ToList();
            Assert.Single(bound);
            Assert.Equal("OP10 1 MOB-A Input Item 1 ratio 1 qty 8", $"{bound[0].U_OprCode} {bound[0].U_RtgOprCode} {bound[0].U_ItemCode} " +
                $"{(bound[0].U_Direction == ItemDirection.Input ? "Input" : "Output")} {(bound[0].U_ItemType == ManufacturingComponentType.Item ? "Item" : "other")} " +
                $"{bound[0].U_BaseLine} ratio {bound[0].U_Ratio} qty {bound[0].U_Quantity}");
            Gui.DataTable inputs = form.DataSources.DataTables.Item("OBSelIN");
            Assert.Equal(1, inputs.Rows.Count);
            // The selected inputs table shows the same binding: direction I, quantity 8, ratio 1.
            Assert.Equal("IT MOB-A Flour I 8 1", $"{inputs.GetValue("U_ItemType", 0)} {inputs.GetValue("U_ItemCode", 0)} {inputs.GetValue("ItemName", 0)} " +
                $"{inputs.GetValue("U_Direction", 0)} {inputs.GetValue("U_Quantity", 0)} {inputs.GetValue("U_Ratio", 0)}");
            form.Close();
        }

        [Fact]
        public void TheComponentsQuantitiesSplitOverItsOperationsAreWrittenBackToTheOrderOnOk()
        {
            FreshDatabase.Make("sbo_test_mo_opbind", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The operation binding screen with the order's flour bound half and half to OP10 and OP20.
            Gui.Form binding = FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();
            System.Threading.Thread.Sleep(300);
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.Items.U_LineNum = 1;
            order.Items.U_ItemCode = "MOB-A";
            order.Items.U_Result = 10;
            // The first pass fills the row the collection already holds, and later passes call Add
            // first; each operation gets ratio 0.5 and quantity 5 of the 10.
            foreach (var (opr, line) in new[] { ("OP10", 1), ("OP20", 2) })
            {
                if (line > 1)
                {
                    order.RoutingOperationInputOutput.Add();
                }
                var io = order.RoutingOperationInputOutput;
                io.U_RtgCode = "R1";
                io.U_OprCode = opr;
                io.U_RtgOprCode = line;
                io.U_IOOprCode = line;
                io.U_ItemCode = "MOB-A";
                io.U_Direction = ItemDirection.Input;
                io.U_ItemType = ManufacturingComponentType.Item;
                io.U_BaseLine = 1;
                io.U_Ratio = 0.5;
                io.U_Quantity = 5;
            }
            FormDataHolder.SetResource(binding.UniqueID, "udo", order);
            Gui.DataTable operations = binding.DataSources.DataTables.Item("OBOpDT");
            operations.Rows.Add(1);
            operations.SetValue("U_RtgOprCode", 0, 1);
            operations.SetValue("U_OprCode", 0, "OP10");
            ((Gui.Grid)binding.Items.Item("OBOpGrd").Specific).Rows.SelectedRows.Add(0);

            // The component's operations dialog as the binding screen's context menu opens it.
            Gui.Form dialog = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
            dialog.DataSources.UserDataSources.Item("MOorBOM").Value = "MO";
            var lines = order.RoutingOperationInputOutput.Where(l => l.U_ItemType == ManufacturingComponentType.Item && l.U_BaseLine == 1).ToList();
            // FillTheForm gets the two rows and the total 10 and reports success.
            Assert.True(CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind.ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(dialog, order, lines, 10));
            // parentForm points the dialog at the binding screen so that screen can be refreshed;
            // "MO" holds the order the dialog writes to.
            FormDataHolder.SetResource(dialog.UniqueID, "parentForm", binding.UniqueID);
            FormDataHolder.SetResource(dialog.UniqueID, "MO", order);
            Gui.DataTable split = dialog.DataSources.DataTables.Item("Data");
            // The new split is 7 and 3, with ratios 0.7 = 7/10 and 0.3 = 3/10, still summing to 10
            // and 1.
            split.SetValue("Quantity", 0, 7.0);
            split.SetValue("Ratio", 0, 0.7);
            split.SetValue("Quantity", 1, 3.0);
            split.SetValue("Ratio", 1, 0.3);
            // The dialog is put in update mode before button 1 is clicked, as it would be after an
            // edit.
            dialog.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            dialog.Items.Item("1").Click();

            // Both order rows now carry the new split instead of 0.5 and 5.
            Assert.Equal(new[] { "OP10 0.7 7", "OP20 0.3 3" }, order.RoutingOperationInputOutput.Where(l => l.IsRowFilled())
                .Select(l => $"{l.U_OprCode} {l.U_Ratio.ToString(System.Globalization.CultureInfo.InvariantCulture)} {l.U_Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture)}").ToArray());
            Gui.DataTable inputs = binding.DataSources.DataTables.Item("OBSelIN");
            // The binding screen's selected inputs are refreshed for OP10 (7 and 0.7), and the
            // binding screen is left in update mode.
            Assert.Equal("MOB-A 7 0.7", $"{inputs.GetValue("U_ItemCode", 0)} {((double)inputs.GetValue("U_Quantity", 0)).ToString(System.Globalization.CultureInfo.InvariantCulture)} {((double)inputs.GetValue("U_Ratio", 0)).ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, binding.Mode);
            binding.Close();
        }

        [Fact]
        public void EveryInputSelectedIsRemovedFromTheOperation()
        {
            FreshDatabase.Make("sbo_test_mo_opbind", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Flour and salt both bound to OP10 as inputs.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();
            System.Threading.Thread.Sleep(300);
            // FatherUID is set to the form's own UID.
            form.DataSources.UserDataSources.Item("FatherUID").Value = form.UniqueID;
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.Items.U_LineNum = 1;
            order.Items.U_ItemCode = "MOB-A";
            order.Items.U_Result = 8;
            order.Items.Add();
            order.Items.U_LineNum = 2;
            order.Items.U_ItemCode = "MOB-B";
            order.Items.U_Result = 0.5;
            // Flour and salt are both bound to OP10, with IOOprCode and BaseLine 1 and 2 in turn
            // and ratio 1 each.
            foreach (var (item, line) in new[] { ("MOB-A", 1), ("MOB-B", 2) })
            {
                if (line > 1)
                {
                    order.RoutingOperationInputOutput.Add();
                }
                var io = order.RoutingOperationInputOutput;
                io.U_RtgCode = "R1";
                io.U_OprCode = "OP10";
                io.U_RtgOprCode = 1;
                io.U_IOOprCode = line;
                io.U_ItemCode = item;
                io.U_Direction = ItemDirection.Input;
                io.U_ItemType = ManufacturingComponentType.Item;
                io.U_BaseLine = line;
                io.U_Ratio = 1;
            }
            FormDataHolder.SetResource(form.UniqueID, "udo", order);
            Gui.DataTable operations = form.DataSources.DataTables.Item("OBOpDT");
            operations.Rows.Add(1);
            operations.SetValue("U_RtgOprCode", 0, 1);
            operations.SetValue("U_OprCode", 0, "OP10");
            ((Gui.Grid)form.Items.Item("OBOpGrd").Specific).Rows.SelectedRows.Add(0);
            object handler = ItemEventRegister.GetProperEvent("DORBEFEN_MOROpBind");
            // LoadSelectedInOutItems is static, so it is invoked with a null target.
            handler.GetType().GetMethod("LoadSelectedInOutItems").Invoke(null, new object[] { form, order, 0 });
            Gui.DataTable inputs = form.DataSources.DataTables.Item("OBSelIN");
            // Both bound inputs are listed before deleting.
            Assert.Equal(2, inputs.Rows.Count);

            var selected = ((Gui.Grid)form.Items.Item("OBSelInGrd").Specific).Rows.SelectedRows;
            selected.Add(0);
            selected.Add(1);
            // Both selected rows are deleted in one press of DelInBtn.
            form.Items.Item("DelInBtn").Click();

            // No input/output row keeps an item code, and the selected inputs table is emptied as
            // well.
            Assert.Empty(order.RoutingOperationInputOutput.Where(l => !string.IsNullOrEmpty(l.U_ItemCode)));
            Assert.Equal(0, inputs.Rows.Count);
            form.Close();
        }

        [Fact]
        public void ARatioOverOneIsRefusedAndTheOrderKeepsItsSplit()
        {
            FreshDatabase.Make("sbo_test_mo_opbind", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Flour (10 in all) bound half and half to OP10 and OP20.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MorOperDet").LoadForm();
            System.Threading.Thread.Sleep(300);
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.Items.U_LineNum = 1;
            order.Items.U_ItemCode = "MOB-A";
            order.Items.U_Result = 10;
            foreach (var (opr, line) in new[] { ("OP10", 1), ("OP20", 2) })
            {
                if (line > 1)
                {
                    order.RoutingOperationInputOutput.Add();
                }
                var io = order.RoutingOperationInputOutput;
                io.U_RtgCode = "R1";
                io.U_OprCode = opr;
                io.U_RtgOprCode = line;
                io.U_IOOprCode = line;
                io.U_ItemCode = "MOB-A";
                io.U_Direction = ItemDirection.Input;
                io.U_ItemType = ManufacturingComponentType.Item;
                io.U_BaseLine = 1;
                io.U_Ratio = 0.5;
                io.U_Quantity = 5;
            }
            FormDataHolder.SetResource(form.UniqueID, "udo", order);
            Gui.DataTable operations = form.DataSources.DataTables.Item("OBOpDT");
            operations.Rows.Add(1);
            operations.SetValue("U_RtgOprCode", 0, 1);
            operations.SetValue("U_OprCode", 0, "OP10");
            ((Gui.Grid)form.Items.Item("OBOpGrd").Specific).Rows.SelectedRows.Add(0);
            object handler = ItemEventRegister.GetProperEvent("DORBEFEN_MOROpBind");
            handler.GetType().GetMethod("LoadSelectedInOutItems").Invoke(null, new object[] { form, order, 0 });

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The "cell" verb gets the form UID, grid, column, row 0 and value, typing a ratio of
            // 5 into OP10's row.
            run.Invoke(null, new object[] { application, "cell", new System.Collections.Generic.List<string> { form.UniqueID, "OBSelInGrd", "U_Ratio", "0", "5" } });

            // The ratio over 1 is refused: both rows keep ratio 0.5 and quantity 5.
            Assert.Equal(new[] { "OP10 0.5 5", "OP20 0.5 5" }, order.RoutingOperationInputOutput.Where(l => l.IsRowFilled())
                .Select(l => $"{l.U_OprCode} {l.U_Ratio.ToString(System.Globalization.CultureInfo.InvariantCulture)} {l.U_Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture)}").ToArray());
            form.Close();
        }

        [Fact]
        public void AChangedQuantityOnTheComponentOperationsDialogPutsItInUpdateMode()
        {
            FreshDatabase.Make("sbo_test_mo_opbind", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Flour (10 in all) bound wholly to OP10, shown on the component's operations dialog.
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            // The collection's existing row is filled: flour wholly on OP10, quantity 10, ratio 1.
            var io = order.RoutingOperationInputOutput;
            io.U_RtgCode = "R1";
            io.U_OprCode = "OP10";
            io.U_RtgOprCode = 1;
            io.U_IOOprCode = 1;
            io.U_ItemCode = "MOB-A";
            io.U_Direction = ItemDirection.Input;
            io.U_ItemType = ManufacturingComponentType.Item;
            io.U_BaseLine = 1;
            io.U_Ratio = 1;
            io.U_Quantity = 10;
            Gui.Form dialog = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
            dialog.DataSources.UserDataSources.Item("MOorBOM").Value = "MO";
            // FillTheForm gets every input/output row and the total 10.
            Assert.True(CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind.ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(dialog, order, order.RoutingOperationInputOutput.ToList(), 10));
            FormDataHolder.SetResource(dialog.UniqueID, "MO", order);
            // The typed quantity does not change the mode by itself: the handler decides.
            ((Gui.Grid)dialog.Items.Item("OprGrid").Specific).Columns.Item("Quantity").AffectsFormMode = false;

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Quantity 6 is typed into the dialog's row 0.
            run.Invoke(null, new object[] { application, "cell", new System.Collections.Generic.List<string> { dialog.UniqueID, "OprGrid", "Quantity", "0", "6" } });

            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, dialog.Mode);
            // Quantity 6 of the total 10 gives ratio 0.6, and both are written back to the order's
            // row.
            Assert.Equal("6 0.6", $"{order.RoutingOperationInputOutput.U_Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture)} {order.RoutingOperationInputOutput.U_Ratio.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            dialog.Close();
        }

        [Fact]
        public void AnEmptyInputRowBeforeTheComponentsLeavesItsOperationOnTheDialogsFirstRow()
        {
            FreshDatabase.Make("sbo_test_mo_opbind", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The order's first input/output row left empty, the flour bound to OP10 on the second.
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            // Two Add calls before filling, so the earlier rows have no operation or item; this
            // row also leaves direction, item type and base line unset.
            order.RoutingOperationInputOutput.Add();
            order.RoutingOperationInputOutput.Add();
            var io = order.RoutingOperationInputOutput;
            io.U_RtgCode = "R1";
            io.U_OprCode = "OP10";
            io.U_RtgOprCode = 1;
            io.U_IOOprCode = 1;
            io.U_ItemCode = "MOB-A";
            io.U_Quantity = 10;
            Gui.Form dialog = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();

            // FillTheForm is given every row, empty ones included.
            Assert.True(CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind.ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(dialog, order, order.RoutingOperationInputOutput.ToList(), 10));
            Gui.DataTable split = dialog.DataSources.DataTables.Item("Data");
            // The empty rows add no dialog rows, so the dialog's first and only row holds OP10.
            Assert.Equal(1, split.Rows.Count);
            Assert.Equal("OP10", split.GetValue("OprCode", 0));
            dialog.Close();
        }
    }
}
