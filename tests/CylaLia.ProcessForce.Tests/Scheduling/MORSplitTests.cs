/*
 * One released order of quantity 10 is created, and the scheduling board is reached the way a user
 * would reach it: released is ticked in the criteria, OK is pressed, the order is ticked in the
 * selector and item '11' is set to 'SB'. The board's order is then taken from its model by
 * reflection. The split screen is loaded and given a SplitModel, built by reflection from the UI
 * assembly with that order as its only parent, as the board's Split entry would give it. Typing 2
 * in the parent grid sets the quantity per order, and pressing Ok writes the split orders into the
 * board's Data table, which the test reads back.
 */
using System.Collections.Generic;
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
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    using ManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;

    /// <summary>
    /// The MOR split screen (DORBEFEN_DORBEFEN_MORSPLIT) behind the licence check, given the scheduling board's
    /// order as the board's right-click Split entry gives it (that handler waits): two orders typed for an order
    /// of 10 make 5 each, and OK puts both on the board.
    /// </summary>
    public class MORSplitTests
    {
        [Fact]
        public void AnOrderSplitInTwoShowsAsTwoOrdersOnTheBoard()
        {
            FreshDatabase.Make("sbo_test_scheduling_split", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings");
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = "SPLIT-1";
            order.U_Quantity = 10;
            order.U_Status = ManufacturingOrderStatus.Released;
            Assert.Equal(0, order.Add());

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // the split's OK writes into the first open board
            foreach (var open in application.Forms.Cast<Gui.Form>().Where(f => f.TypeEx == "DORBEFEN_MORSEMRESH").ToList())
                open.Close();

            // Only released is ticked, so the selector lists the single released order created
            // above.
            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            criteria.DataSources.UserDataSources.Item("released").ValueEx = "Y";
            criteria.Items.Item("ok").Click();
            Gui.Form selector = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSS");
            // Row 0 is the only listed order; ticking its Close column picks it for the board.
            selector.DataSources.DataTables.Item("morDT").SetValue("Close", 0, "Y");
            // UserActions.Set puts 'SB' into item '11', which opens the board; the newest form of
            // the board's type is taken next.
            Call(selector, "Set", selector.Items.Item("11"), "SB");
            Gui.Form board = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");

            object boardModel = FormDataHolder.GetResource(board.UniqueID, "Model");
            // Results is a non-public instance property, so it is read by reflection and cast to
            // ScheduleResults; index 0 holds the only order on the board.
            var results = (ScheduleResults)boardModel.GetType().GetProperty("Results", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boardModel);
            var mor = (ManufacturingOrder)results.Results[0];
            // A split count of 1, with the split quantity equal to the whole 10, puts the order in
            // its unsplit state before the split screen reads it.
            mor.SplitNrOfMors = 1;
            mor.SplitMORQty = mor.U_Quantity;

            Gui.Form split = FormDispatcher.Dispatch("DORBEFEN_DORBEFEN_MORSPLIT").LoadForm();
            // Passing true makes GetType throw if the type is not found, so a missing SplitModel
            // fails here rather than as a null later.
            System.Type splitModelType = ui.GetType("CylaLia.ProcessForce.Tools.Schedule.SplitModel", true);
            // The true argument lets Activator use a non-public parameterless constructor.
            object splitModel = System.Activator.CreateInstance(splitModelType, true);
            BindingFlags all = BindingFlags.NonPublic | BindingFlags.Instance;
            // All three lists are set before LoadToForm: the board's order is the only parent, and
            // the child and selected-child lists start empty.
            splitModelType.GetProperty("ParentMORs", all).SetValue(splitModel, new List<ManufacturingOrder> { mor });
            splitModelType.GetProperty("ChildMORs", all).SetValue(splitModel, new List<ManufacturingOrder>());
            splitModelType.GetProperty("SelectedChildMORs", all).SetValue(splitModel, new List<ManufacturingOrder>());
            // The model is stored under the split form's unique ID and the key 'Model', the same
            // key under which the board's model was read above.
            FormDataHolder.SetResource(split.UniqueID, "Model", splitModel);
            splitModelType.GetMethod("LoadToForm", all).Invoke(splitModel, new object[] { split });

            // Typing 2 in NoOfMors for row 0 divides the order's 10 by 2, so MorQty must read 5.
            Call(split, "SetCell", split.Items.Item("prGrd"), "NoOfMors", 0, "2");
            Assert.Equal(5.0, (double)split.DataSources.DataTables.Item("ParentData").GetValue("MorQty", 0));
            // A regular click on 'Ok' writes the split into the open board, which is why any
            // boards already open were closed first.
            Call(split, "Press", split.Items.Item("Ok"), Gui.BoCellClickType.ct_Regular);

            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            // The board must now hold two rows of 5 each, and row 0 keeps the original item code.
            Assert.Equal(new[] { 5.0, 5.0 }, Enumerable.Range(0, rows.Rows.Count).Select(i => (double)rows.GetValue("Quantity", i)).ToArray());
            Assert.Equal("SPLIT-1", rows.GetValue("ItemCode", 0));
        }

        /// <summary>
        /// Calls a non-public static UserActions method by name, with the form put in front of the
        /// given arguments. The method is looked up by name alone, so an overloaded name would make
        /// GetMethod throw.
        /// </summary>
        private static void Call(Gui.Form form, string action, params object[] args)
        {
            System.Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            actions.GetMethod(action, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form }.Concat(args).ToArray());
        }
    }
}
