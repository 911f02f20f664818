// The bill of materials screen's revision list on a phantom line (CFL_PhaRev, now in the form XML on the phantoms'
// revision column): its choose-from-list handler (BillOfMaterialsEventHandler.CflAndCombo) opens the data selector with the
// revisions of the line's item only, and the revision picked there (.7.2) is the line's revision.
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
    /// <summary>
    /// Drives the phantom revision pick entirely by commands: choose on the cell, then press on the
    /// selector's grid row and its select button.
    /// </summary>
    public class BillOfMaterialsPhantomRevisionPickTests
    {
        [Fact]
        public void ThePhantomLinesRevisionListOffersItsItemsRevisionsAndThePickIsTheLinesRevision()
        {
            // KIT has two revisions and DOUGH one; the DOUGH row is there so that a grid count of
            // 2 shows the list holds only the line's item's revisions.
            Company company = FreshDatabase.Make("sbo_test_billofmaterials_pharev", "BillOfMaterials", "ItemDetails");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('KIT', 'KIT', 'KIT'), ('DOUGH', 'DOUGH', 'DOUGH'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\") VALUES " +
                "('KIT', 1, 'K1', 'Kit one', 'ACT'), ('KIT', 2, 'K2', 'Kit two', 'ACT'), ('DOUGH', 1, 'D1', 'Dough one', 'ACT')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            // The phantom line lives in @DORBEFEN_BOM5, shown in the Phantoms matrix; its item is
            // set before the choose so the handler has an item whose revisions it can list.
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM5");
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "KIT");
            ((Gui.Matrix)form.Items.Item("Phantoms").Specific).LoadFromDataSource();

            // The value "x" is not what lands in the line; the revision comes from the data
            // selector that the choose opens.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Phantoms", "col_10", "1", "x" } });
            // The selector is read as the active form right after the choose.
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            Assert.Equal(2, ((Gui.Grid)selector.Items.Item("grid").Specific).Rows.Count);
            // Row "1" is pressed in the grid, then selectBtn returns that row to the line; the
            // expected K2 is the second of KIT's revisions as inserted.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            Assert.Equal("K2", lines.GetValue("U_Revision", 0).Trim());
            company.Disconnect();
        }
    }
}
