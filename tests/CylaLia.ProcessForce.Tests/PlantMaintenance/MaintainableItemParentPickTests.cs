// The maintainable item screen: the parent item's list opens the data selector with the other items, and
// the item picked there becomes the parent, with its name, type, branch and department (MaintainableItemEventHandler.OnDataSelectionAfter).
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The parent is picked through the screen's own choose and press commands. No test code writes
    /// the parent fields, so the values checked can only come from the data selection handler.
    /// </summary>
    public class MaintainableItemParentPickTests
    {
        [Fact]
        public void ThePickedItemIsTheParent()
        {
            // LINE1 is the one item inserted, so it is row 0 of the selector grid. The parent name
            // expected later is its U_Description 'Line one', not its Name 'LINE1', and its
            // department is D1.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_miparent", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "CommonMasterData.Class");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_MIClass\", \"U_MICategory\", \"U_MIType\", \"U_MIStatus\", \"U_Branch\", \"U_Department\") " +
                "VALUES ('LINE1', 'LINE1', 'Line one', 'C', 'K', 'PN', 'A', 'B1', 'D1')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The non-public command runner is fetched once here and used for both the choose and
            // the presses.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            // The choose command names the form, the parent code field and the value LINE1. The
            // selector it opens becomes the active form.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "PMiCodeTbx", "LINE1" } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            // Row 0 is pressed before the select button, so the row the handler takes on selection
            // is LINE1.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT");
            Assert.Equal("LINE1", header.GetValue("U_ParentMICode", 0).Trim());
            Assert.Equal("Line one", header.GetValue("U_ParentMIName", 0).Trim());
            Assert.Equal("D1", header.GetValue("U_Department", 0).Trim());
            company.Disconnect();
        }
    }
}
