// The item details screen (DORBEFEN_ItemDetails): with inventory managed by warehouse, a press on
// the warehouse grid totals its lines' minimum, maximum and required stock into the inventory
// fields and into the chosen revision's line (ItemDetailsEventHandler.OnItemPressedAfter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// Two tests. One uses a form loaded from XML under uid IDTINV, the other a screen opened
    /// through ClientUser. Both set up revision R1 and warehouse lines by hand before pressing the
    /// grid.
    /// </summary>
    public class ItemDetailsWarehouseStockTotalsTests
    {
        [Fact]
        public void APressOnTheWarehouseGridTotalsItsStockLimits()
        {
            FreshDatabase.Make("sbo_test_itemdetails_idtinv", "ItemDetails");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Rewriting the uid loads the shipped form as IDTINV, which is then looked up by that
            // id.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml"))
                .Replace("uid=\"DORBEFEN_ItemDetails\"", "uid=\"IDTINV\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("IDTINV");
            // In add mode, one revision line R1 is shown in the matrix and selected in inrevcbx.
            // The warehouse lines below carry the same revision code.
            form.Mode = Gui.BoFormMode.fm_ADD_MODE;
            Gui.DBDataSource revisions = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT1");
            revisions.Clear();
            revisions.InsertRecord(0);
            revisions.SetValue("U_Code", 0, "R1");
            ((Gui.Matrix)form.Items.Item("idtRevMtx").Specific).LoadFromDataSource();
            var revision = (Gui.ComboBox)form.Items.Item("inrevcbx").Specific;
            revision.ValidValues.Add("R1", "R1");
            revision.Select("R1", Gui.BoSearchKey.psk_ByValue);
            // MgbWhsUds set to Y gives the managed-by-warehouse case that the totals apply to.
            form.DataSources.UserDataSources.Item("MgbWhsUds").Value = "Y";
            Gui.DataTable lines = form.DataSources.DataTables.Item("InvDatDT");
            lines.Rows.Add(2);
            string[] warehouses = { "01", "02" };
            // Per warehouse {min, max, required}: 01 is 5/20/8 and 02 is 7/30/9.
            double[,] limits = { { 5, 20, 8 }, { 7, 30, 9 } };
            for (int i = 0; i < 2; i++)
            {
                lines.SetValue("U_RevisionCode", i, "R1");
                lines.SetValue("U_WhsCode", i, warehouses[i]);
                lines.SetValue("U_MinStock", i, limits[i, 0]);
                lines.SetValue("U_MaxStock", i, limits[i, 1]);
                lines.SetValue("U_ReqStock", i, limits[i, 2]);
            }

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Pressing the grid item starts the totalling.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "invWhsMtx" } });

            // Expected sums: min 5+7=12, max 20+30=50, required 8+9=17. The user data source
            // values are text, parsed with the invariant culture.
            Assert.Equal(12.0, double.Parse(form.DataSources.UserDataSources.Item("MinstoUds").Value, CultureInfo.InvariantCulture));
            Assert.Equal(50.0, double.Parse(form.DataSources.UserDataSources.Item("MaxstoUds").Value, CultureInfo.InvariantCulture));
            Assert.Equal(17.0, double.Parse(form.DataSources.UserDataSources.Item("ReqstoUds").Value, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void APressOnTheWarehouseGridGivesTheChosenRevisionItsTotals()
        {
            FreshDatabase.Make("sbo_test_itemdetails_idtinvrev", "ItemDetails");
            var user = new ClientUser();
            // ClientUser opens the screen by menu DORBEFEN_1 and returns its uid, which finds the
            // form.
            Gui.Form form = user.Application.Forms.Item(user.Open("DORBEFEN_1"));
            Gui.DBDataSource revisions = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT1");
            revisions.Clear();
            revisions.InsertRecord(0);
            revisions.SetValue("U_Code", 0, "R1");
            ((Gui.Matrix)form.Items.Item("idtRevMtx").Specific).LoadFromDataSource();
            var revision = (Gui.ComboBox)form.Items.Item("inrevcbx").Specific;
            revision.ValidValues.Add("R1", "R1");
            revision.Select("R1", Gui.BoSearchKey.psk_ByValue);
            form.DataSources.UserDataSources.Item("MgbWhsUds").Value = "Y";
            Gui.DataTable lines = form.DataSources.DataTables.Item("InvDatDT");
            // A single warehouse line for R1 with minimum stock 5.
            lines.Rows.Add(1);
            lines.SetValue("U_RevisionCode", 0, "R1");
            lines.SetValue("U_WhsCode", 0, "01");
            lines.SetValue("U_MinStock", 0, 5.0);

            user.Do("press", form.UniqueID, "invWhsMtx");

            // The R1 line of the IDT1 data source receives the total minimum, 5 from the one line.
            Assert.Equal(5.0, double.Parse(revisions.GetValue("U_MinStock", 0), CultureInfo.InvariantCulture));
        }
    }
}
