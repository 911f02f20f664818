// The orderless production template screen (menu DORBEFEN_OlProdTepl): the add-row entry of its lines
// matrix's right-click menu inserts a line before the clicked one; its handler creates the template by the
// object type name OlProdTepl, which the API's template object answers to.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OrderlessProductionTemplateRowContextMenuTests
    {
        [Fact]
        public void TheAddRowEntryInsertsATemplateLineBeforeTheClickedOne()
        {
            FreshDatabase.Make("sbo_test_oprt_rowmenu", "OrderlessProductionTemplate");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OlProdTepl").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PRT1");
            lines.Clear();
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "FLOUR");
            lines.InsertRecord(1);
            lines.SetValue("U_ItemCode", 1, "SUGAR");
            ((Gui.Matrix)form.Items.Item("Lines").Specific).LoadFromDataSource();

            // The entry is clicked while the menu is shown: after the before event, before the after event.
            bool clicked = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction || clicked || info.FormUID != form.UniqueID) return;
                clicked = true;
                application.ActivateMenuItem("DORBEFEN_OlProdTepl|Lines|add");
            };
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "Lines", "itmCol", "1" } });

            Assert.True(clicked);
            Assert.Equal(3, lines.Size);
            Assert.Equal("FLOUR", lines.GetValue("U_ItemCode", 1).Trim());
            Assert.Equal("SUGAR", lines.GetValue("U_ItemCode", 2).Trim());
            form.Close();
        }
    }
}
