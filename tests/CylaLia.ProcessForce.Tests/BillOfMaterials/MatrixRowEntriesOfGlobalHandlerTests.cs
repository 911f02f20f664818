// The global matrix context menu handler (MatrixContextMenuEventHandler, every form): an entry "add|<form type>|<matrix>"
// inserts an empty line before the row kept in the form's SelRow, "del|..." deletes that row, on the bill of
// materials screen (menu DORBEFEN_2) and on the manufacturing order screen (menu DORBEFEN_6), whose matrices show
// child tables of other names (Items: @DORBEFEN_MOR3).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class MatrixRowEntriesOfGlobalHandlerTests
    {
        /// <summary>
        /// Starts the UI as the other tests do, then adds the entries add|&lt;formType&gt;|Items
        /// and del|&lt;formType&gt;|Items so the global handler can be reached by menu ID; returns
        /// Run and gives back the application through an out parameter.
        /// </summary>
        static MethodInfo Start(string formType, out Gui.Application application)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The form type in each entry ID must be the one the handler matches:
            // DORBEFEN_OBOMCode for the bill screen, DORBEFEN_ManufacOrd for the order.
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"add|" + formType + "|Items\" FatherUID=\"4352\" String=\"Add Row\"/>" +
                "<Menu UniqueID=\"del|" + formType + "|Items\" FatherUID=\"4352\" String=\"Delete Row\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            return typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
        }

        [Fact]
        public void AddInsertsAnEmptyLineAtTheKeptRowAndDelRemovesIt()
        {
            Company company = FreshDatabase.Make("sbo_test_billofmaterials_mtx", "BillOfMaterials");
            try
            {
                MethodInfo run = Start("DORBEFEN_OBOMCode", out Gui.Application application);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
                // Two lines, FLOUR at index 0 and SUGAR at index 1, are loaded into the Items
                // matrix.
                lines.InsertRecord(0);
                lines.SetValue("U_ItemCode", 0, "FLOUR");
                lines.InsertRecord(1);
                lines.SetValue("U_ItemCode", 1, "SUGAR");
                ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
                // SelRow counts from 1, so 2 names SUGAR and add puts the empty line at index 1,
                // between FLOUR and SUGAR.
                form.DataSources.UserDataSources.Item("SelRow").Value = "2";

                // The menu command takes the entry ID followed by the form's UniqueID.
                run.Invoke(null, new object[] { application, "menu", new List<string> { "add|DORBEFEN_OBOMCode|Items", form.UniqueID } });
                Assert.Equal(3, lines.Size);
                Assert.Equal(new[] { "FLOUR", "", "SUGAR" }, new[] { lines.GetValue("U_ItemCode", 0).Trim(), lines.GetValue("U_ItemCode", 1).Trim(), lines.GetValue("U_ItemCode", 2).Trim() });

                // SelRow 1 now names FLOUR at index 0; del removes it, leaving two lines with the
                // empty one first.
                form.DataSources.UserDataSources.Item("SelRow").Value = "1";
                run.Invoke(null, new object[] { application, "menu", new List<string> { "del|DORBEFEN_OBOMCode|Items", form.UniqueID } });
                Assert.Equal(2, lines.Size);
                Assert.Equal("", lines.GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void OnTheOrderTheMatrixNamesItsChildTable()
        {
            // This database uses the ManufacturingOrder setup instead of BillOfMaterials.
            Company company = FreshDatabase.Make("sbo_test_billofmaterials_mtxmo", "ManufacturingOrder");
            try
            {
                MethodInfo run = Start("DORBEFEN_ManufacOrd", out Gui.Application application);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
                // The lines go into @DORBEFEN_MOR3, the table behind the order's Items matrix, so
                // the add entry has to work on that table for the new line to show here.
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR3");
                lines.InsertRecord(0);
                lines.SetValue("U_ItemCode", 0, "FLOUR");
                ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
                // SelRow 1 names FLOUR, so add puts the empty line before it at index 0 and FLOUR
                // moves to index 1.
                form.DataSources.UserDataSources.Item("SelRow").Value = "1";

                run.Invoke(null, new object[] { application, "menu", new List<string> { "add|DORBEFEN_ManufacOrd|Items", form.UniqueID } });
                Assert.Equal(2, lines.Size);
                Assert.Equal(new[] { "", "FLOUR" }, new[] { lines.GetValue("U_ItemCode", 0).Trim(), lines.GetValue("U_ItemCode", 1).Trim() });
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
