using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// The item classification groups screen (menu DORBEFEN_31, form DORBEFEN_ItemClasGrp) on a database of its
    /// own with 001's group object as the install makes it (object DORBEFEN_ItemClasGrp, table DORBEFEN_OICG): a
    /// group added there is saved and found again by its group code (add and find mode put the cursor into the code box), and the API finds its key by that code.
    /// </summary>
    public class ItemClassificationGroupScreenTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_itemdetails_clsgrp";

        [Fact]
        public void AnAddedGroupIsSavedAndFoundAgainByItsCode()
        {
            FreshDatabase.Make("sbo_test_itemdetails_clsgrp", "ItemClassificationGroup");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_31").LoadForm();
            form.ActiveItem = "1";
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal("oprCodBox", form.ActiveItem);
            Gui.DBDataSource group = form.DataSources.DBDataSources.Item("@DORBEFEN_OICG");
            group.SetValue("U_GrpCode", 0, "HAZARD");
            group.SetValue("U_GrpName", 0, "Hazard classes");
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_GrpName"" FROM ""@DORBEFEN_OICG"" WHERE ""U_GrpCode"" = 'HAZARD'", db))
                    Assert.Equal("Hazard classes", read.ExecuteScalar());
            }
            Assert.False(string.IsNullOrEmpty(ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemClassificationGroupTableCode(string.Empty, "HAZARD")));

            form.ActiveItem = "1";
            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            Assert.Equal("oprCodBox", form.ActiveItem);
            group.SetValue("U_GrpCode", 0, "HAZARD");
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Hazard classes", group.GetValue("U_GrpName", 0).Trim());
        }
    }
}
