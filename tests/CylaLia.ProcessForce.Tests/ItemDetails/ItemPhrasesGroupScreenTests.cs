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
    /// The item phrase groups screen (menu DORBEFEN_36, form DORBEFEN_ItemPhGrp) on a database of its own
    /// with 001's item phrase group object as the install makes it: add mode puts the cursor into the group
    /// code, and a group added there is saved and found again by its group code.
    /// </summary>
    public class ItemPhrasesGroupScreenTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_item_phrase_group";

        [Fact]
        public void AnAddedGroupIsSavedAndFoundAgainByItsCode()
        {
            FreshDatabase.Make("sbo_test_item_phrase_group", "ItemPhrasesGroup");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_36").LoadForm();
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal("oprCodBox", form.ActiveItem); // the menu handler puts the cursor into the group code
            Gui.DBDataSource group = form.DataSources.DBDataSources.Item("@DORBEFEN_ItemPhGrp");
            group.SetValue("U_GrpCode", 0, "SAFETY");
            group.SetValue("U_GrpName", 0, "Safety phrases");
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_GrpName"" FROM ""@DORBEFEN_ItemPhGrp"" WHERE ""U_GrpCode"" = 'SAFETY'", db))
                    Assert.Equal("Safety phrases", read.ExecuteScalar());
            }

            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            group.SetValue("U_GrpCode", 0, "SAFETY");
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Safety phrases", group.GetValue("U_GrpName", 0).Trim());
        }
    }
}
