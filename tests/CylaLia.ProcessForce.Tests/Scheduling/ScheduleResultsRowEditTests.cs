using System;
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
    /// The scheduling board's row edits (MORScheduleResultsEventHandler.16 and .4): with the semi-product
    /// quantities locked (the board's default), a scheduled date typed for an order moves its suborder's too.
    /// </summary>
    public class ScheduleResultsRowEditTests
    {
        [Fact]
        public void AScheduledDateTypedForAnOrderMovesItsSuborder()
        {
            FreshDatabase.Make("sbo_test_s22s22morsched_schdate", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings");
            var parent = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            parent.U_ItemCode = "TOP-1";
            parent.U_Quantity = 2;
            parent.U_Status = ManufacturingOrderStatus.Released;
            Assert.Equal(0, parent.Add());
            var child = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            child.U_ItemCode = "SEMI-1";
            child.U_Quantity = 4;
            child.U_Status = ManufacturingOrderStatus.Released;
            child.U_ParentMorDocEntry = parent.DocEntry;
            Assert.Equal(0, child.Add());

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            criteria.DataSources.UserDataSources.Item("released").ValueEx = "Y";
            criteria.Items.Item("ok").Click();
            Gui.Form selector = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSS");
            selector.DataSources.DataTables.Item("morDT").SetValue("Close", 0, "Y");
            selector.DataSources.DataTables.Item("morDT").SetValue("Close", 1, "Y");
            Call(selector, "Set", selector.Items.Item("11"), "SB");
            Gui.Form board = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            Assert.Equal("TOP-1", rows.GetValue("ItemCode", 0));

            Assert.NotEqual((object)new DateTime(2027, 1, 15), rows.GetValue("SchDate", 1));
            Call(board, "SetCell", board.Items.Item("9"), "SchDate", 0, "20270115");

            Assert.Equal("SEMI-1", rows.GetValue("ItemCode", 1));
            Assert.Equal(new DateTime(2027, 1, 15), ((DateTime)rows.GetValue("SchDate", 1)).Date);
        }

        private static void Call(Gui.Form form, string action, params object[] args)
        {
            Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            actions.GetMethod(action, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form }.Concat(args).ToArray());
        }
    }
}
