// The resource screen (menu DORBEFEN_12, form DORBEFEN_Resource): the add-row entry of the properties
// matrix's right-click menu inserts a line before the clicked one. The matrix context menu finds the child
// table by the matrix's UID (rscPrpMtx), which is no name the resource registers its property lines by.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    public class ResourcePropertyRowContextMenuTests
    {
        [Fact]
        public void TheAddRowEntryInsertsAPropertyLineBeforeTheClickedOne()
        {
            FreshDatabase.Make("sbo_test_rsc_rowmenu", "Resources");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_RSC1");
            lines.Clear();
            lines.InsertRecord(0);
            lines.SetValue("U_PrpCode", 0, "FIRST");
            lines.InsertRecord(1);
            lines.SetValue("U_PrpCode", 1, "SECOND");
            var matrix = (Gui.Matrix)form.Items.Item("rscPrpMtx").Specific;
            matrix.LoadFromDataSource();

            // The entry is clicked while the menu is shown: after the before event, before the after event.
            bool clicked = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction || clicked || info.FormUID != form.UniqueID) return;
                clicked = true;
                application.ActivateMenuItem("DORBEFEN_Resource|rscPrpMtx|add");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "rscPrpMtx", "prpCodCol", "1" } });

            Assert.True(clicked);
            Assert.Equal(3, lines.Size);
            Assert.Equal("", lines.GetValue("U_PrpCode", 0).Trim());
            Assert.Equal("FIRST", lines.GetValue("U_PrpCode", 1).Trim());
        }
    }
}
