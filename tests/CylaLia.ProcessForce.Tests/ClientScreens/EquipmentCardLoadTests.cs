// The client's equipment card screen (form type 60150, opened with a card as the program opens it): when the client
// has loaded a card, the add-on's fields show the maintainable item of the card's item and serial number.
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Gui = SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class EquipmentCardLoadTests
    {
        [Fact]
        public void ALoadedCardShowsItsMaintainableItem()
        {
            FreshDatabase.Make("sbo_test_clientscreens_eqload", "PlantMaintenance.MaintainableItem");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_clientscreens_eqload"))
            {
                db.Open();
                new NpgsqlCommand("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_ItemCode\", \"U_EquipmentCard\", \"U_ItemType\") " +
                    "VALUES ('MI1', 'MI1', 'Press line', 'PRESS', 'SN-7', 'T')", db).ExecuteNonQuery();
                new NpgsqlCommand("INSERT INTO \"OINS\" (\"insID\", \"itemCode\", \"internalSN\") VALUES (1, 'PRESS', 'SN-7')", db).ExecuteNonQuery();
            }
            var user = new ClientUser();
            Gui.Form card = user.Application.OpenForm(Gui.BoFormObjectEnum.fo_InstallBase, "", "1");

            Assert.Equal("MI1", ((Gui.EditText)card.Items.Item("MiCodeTbx").Specific).Value);
            Assert.Equal("Press line", ((Gui.EditText)card.Items.Item("MiNameTbx").Specific).Value);
        }
    }
}
