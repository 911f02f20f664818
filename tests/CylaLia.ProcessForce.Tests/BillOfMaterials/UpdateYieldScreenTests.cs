// The update yield dialog (form DORBEFEN_UpdateYield, its form XML) over the bill of materials screen on a database
// of its own: the dialog gets the bill of materials read from the screen, as the screen's yield change hands it over;
// with "A" chosen for the items, its OK (17), which closes it, gives every filled item line the header's yield and
// loads the bill back into the screen.
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class UpdateYieldScreenTests
    {
        const string Database = "sbo_test_update_yield";

        [Fact]
        public void TheDialogsOkWithAllItemsGivesEveryItemLineTheHeadersYield()
        {
            FreshDatabase.Make(Database, "BillOfMaterials");
            var user = new ClientUser();

            Gui.Form bomForm = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource header = bomForm.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
            header.SetValue("U_ItemCode", 0, "BOM-CAKE");
            header.SetValue("U_Quantity", 0, "1");
            header.SetValue("U_Yield", 0, "90");
            Gui.DBDataSource lines = bomForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "FLOUR");
            lines.SetValue("U_Quantity", 0, "3");
            lines.SetValue("U_Yield", 0, "100");
            lines.InsertRecord(1);
            lines.SetValue("U_ItemCode", 1, "SUGAR");
            lines.SetValue("U_Quantity", 1, "2");
            lines.SetValue("U_Yield", 1, "80");
            ((Gui.Matrix)bomForm.Items.Item("Items").Specific).LoadFromDataSource();

            var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterials);
            ((UIUDOBean)(object)bom).LoadFromForm(bomForm);
            Gui.Form dialog = FormDispatcher.Dispatch("DORBEFEN_UpdateYield").LoadForm(null);
            Assert.Equal("DORBEFEN_UpdateYield", dialog.TypeEx);
            bomForm.DataSources.UserDataSources.Item("ChildForm").Value = dialog.UniqueID;
            FormDataHolder.SetResource(dialog.UniqueID, "UDO", bom);
            dialog.DataSources.UserDataSources.Item("FatherUID").Value = bomForm.UniqueID;

            ((Gui.ComboBox)dialog.Items.Item("ItemsCmb").Specific).Select("A", Gui.BoSearchKey.psk_ByValue);
            dialog.Items.Item("17").Click();
            Assert.DoesNotContain(user.Application.Forms.Cast<Gui.Form>(), f => f.TypeEx == "DORBEFEN_UpdateYield");

            Assert.Equal(90d, double.Parse(lines.GetValue("U_Yield", 0), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(90d, double.Parse(lines.GetValue("U_Yield", 1), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("FLOUR", lines.GetValue("U_ItemCode", 0).Trim());
            Assert.Equal(string.Empty, bomForm.DataSources.UserDataSources.Item("ChildForm").Value);
        }
    }
}
