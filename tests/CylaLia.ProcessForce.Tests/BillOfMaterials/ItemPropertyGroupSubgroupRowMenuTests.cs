// The item property group screen (menu DORBEFEN_30): the add-row entry of the subgroups matrix's
// right-click menu inserts a subgroup line before the clicked one.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class ItemPropertyGroupSubgroupRowMenuTests
    {
        [Fact]
        public void TheAddRowEntryInsertsASubgroupLineBeforeTheClickedOne()
        {
            // Prepares this test's own database with the ItemPropertyGroup setup.
            FreshDatabase.Make("sbo_test_billofmaterials_ipgrow", "ItemPropertyGroup");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_30").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IPG1");
            // Clearing first leaves only FIRST at index 0 and SECOND at index 1, which
            // LoadFromDataSource then shows in the matrix.
            lines.Clear();
            lines.InsertRecord(0);
            lines.SetValue("U_SubGrpCode", 0, "FIRST");
            lines.InsertRecord(1);
            lines.SetValue("U_SubGrpCode", 1, "SECOND");
            ((Gui.Matrix)form.Items.Item("ipgSubMtx").Specific).LoadFromDataSource();

            bool clicked = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // Acts once, and only on a right-click's before-action on this form; other events
                // and forms fall through with bubble true.
                if (!info.BeforeAction || clicked || info.FormUID != form.UniqueID) return;
                clicked = true;
                // Activating the add entry inside the right-click plays the user choosing it from
                // the context menu.
                application.ActivateMenuItem("DORBEFEN_ItemPrpGrp|ipgSubMtx|add");
            };
            // Right-clicks column subCodCol on matrix row 1, which is FIRST, since matrix rows
            // count from 1.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "ipgSubMtx", "subCodCol", "1" } });

            Assert.True(clicked);
            // Two lines plus one: the empty line takes index 0, FIRST moves to 1 and SECOND to 2.
            Assert.Equal(3, lines.Size);
            Assert.Equal("", lines.GetValue("U_SubGrpCode", 0).Trim());
            Assert.Equal("FIRST", lines.GetValue("U_SubGrpCode", 1).Trim());
        }
    }
}
