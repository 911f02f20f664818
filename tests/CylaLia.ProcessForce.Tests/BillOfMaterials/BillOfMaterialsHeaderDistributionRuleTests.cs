// The bill of materials screen's header distribution rule arrow (PDclnkButt on dstRulBox): it opens the distribution
// rule selection screen for the bill, and the rule picked there and confirmed lands in the bill's header and shows in
// the box (the screen binds the box only when the company uses more than one dimension, as here). A line's arrow
// (column OcrCodeDS of Items, CoProducts, Scraps) does the same for the line.
using System;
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

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsHeaderDistributionRuleTests
    {
        [Fact]
        public void TheRulePickedThroughTheArrowLandsInTheBill()
        {
            OnTheScreen("sbo_test_billofmaterials_rule", (application, form, run) =>
            {
                run("press", form.UniqueID, "PDclnkButt");
                Gui.Form selection = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DistrRule", selection.TypeEx);
                Assert.Equal(form.UniqueID, selection.DataSources.UserDataSources.Item("BaseFormDS").ValueEx);
                Assert.Equal("BillOfMaterials", selection.DataSources.UserDataSources.Item("BaseObjDS").ValueEx);
                run("choose", selection.UniqueID, "3", "Col02", "1", "CC1");
                run("press", selection.UniqueID, "1");

                Assert.Equal("CC1", form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").GetValue("U_OcrCode", 0).Trim());
                Assert.Equal("CC1", ((Gui.EditText)form.Items.Item("dstRulBox").Specific).Value);
            });
        }

        // An item line's arrow (column OcrCodeDS of the matrix Items): the rule lands in the line, not in the header.
        [Fact]
        public void TheRulePickedThroughAnItemLinesArrowLandsInTheLine()
        {
            OnTheScreen("sbo_test_billofmaterials_rule2", (application, form, run) =>
            {
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
                lines.Clear();
                lines.InsertRecord(0);
                lines.SetValue("U_ItemCode", 0, "ITEM1");
                ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
                run("link", form.UniqueID, "Items", "OcrCodeDS", "1");
                Gui.Form selection = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DistrRule", selection.TypeEx);
                run("choose", selection.UniqueID, "3", "Col02", "1", "CC1");
                run("press", selection.UniqueID, "1");

                Assert.Equal("CC1", lines.GetValue("U_OcrCode", 0).Trim());
                Assert.Equal("", form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").GetValue("U_OcrCode", 0).Trim());
            });
        }

        private delegate void Command(string command, params string[] args);

        private static void OnTheScreen(string db, Action<Gui.Application, Gui.Form, Command> body)
        {
            Company company = FreshDatabase.Make(db, "BillOfMaterials");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            rs.DoQuery("UPDATE \"ODIM\" SET \"DimActive\" = 'Y' WHERE \"DimCode\" = 2");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            try
            {
                body(application, form, (command, args) => run.Invoke(null, new object[] { application, command, new List<string>(args) }));
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
