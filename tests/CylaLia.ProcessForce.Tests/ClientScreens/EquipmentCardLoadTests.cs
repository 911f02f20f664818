// The client's equipment card screen (form type 60150): when the client has loaded a card, the add-on's
// fields show the maintainable item of the card's item and serial number.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using Gui = SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class EquipmentCardLoadTests
    {
        private const string CardXml =
            "<Application><forms><action type=\"add\"><form uid=\"EQLOAD\" FormType=\"60150\" ObjectType=\"176\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OINS\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\"><item uid=\"4\" type=\"8\"/><item uid=\"44\" type=\"8\"/><item uid=\"163\" type=\"8\"/><item uid=\"171\" type=\"16\"/>" +
            "<item uid=\"164\" type=\"8\"/><item uid=\"172\" type=\"113\"/></action></items></form></action></forms></Application>";

        [Fact]
        public void ALoadedCardShowsItsMaintainableItem()
        {
            FreshDatabase.Make("sbo_test_clientscreens_eqload", "PlantMaintenance.MaintainableItem");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_clientscreens_eqload"))
            {
                db.Open();
                new NpgsqlCommand("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_ItemCode\", \"U_EquipmentCard\", \"U_ItemType\") " +
                    "VALUES ('MI1', 'MI1', 'Press line', 'PRESS', 'SN-7', 'T')", db).ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = CardXml;
            application.LoadBatchActions(ref xml);
            Gui.Form card = application.Forms.Item("EQLOAD");
            card.DataSources.DBDataSources.Item("OINS").SetValue("itemCode", 0, "PRESS");
            card.DataSources.DBDataSources.Item("OINS").SetValue("internalSN", 0, "SN-7");

            // What the client raises once it has read a card into the screen (the stand-in reads no client records).
            var info = new Gui.BusinessObjectInfo();
            foreach (var value in new Dictionary<string, object>
            {
                { "FormUID", "EQLOAD" }, { "FormTypeEx", "60150" }, { "EventType", Gui.BoEventTypes.et_FORM_DATA_LOAD },
                { "BeforeAction", false }, { "ActionSuccess", true }, { "Type", "176" },
            })
                typeof(Gui.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
            typeof(Gui.Application).GetMethod("RaiseFormDataEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { info });

            Assert.Equal("MI1", ((Gui.EditText)card.Items.Item("MiCodeTbx").Specific).Value);
            Assert.Equal("Press line", ((Gui.EditText)card.Items.Item("MiNameTbx").Specific).Value);
        }
    }
}
