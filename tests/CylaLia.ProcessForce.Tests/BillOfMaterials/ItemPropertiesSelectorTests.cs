// The item properties selector: its menu entry opens the form from its XML, and the form lists the
// company's item properties (client table OITG), number and name, one row each; its controls start locked
// and unticking "Ignore Properties" (item 6) unlocks them.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class ItemPropertiesSelectorTests
    {
        [Fact]
        public void TheSelectorListsTheCompanysItemProperties()
        {
            Company company = ApiDatabase.Prepare();
            var rs = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery("UPDATE \"OITG\" SET \"ItmsGrpNam\" = 'Organic' WHERE \"ItmsTypCod\" = 5");

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            SAPbouiCOM.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            SAPbouiCOM.Form form = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
            Assert.Equal("DORBEFEN_ItmPrpSct", form.TypeEx);
            SAPbouiCOM.DataTable properties = form.DataSources.DataTables.Item("Prps");
            Assert.Equal(64, properties.Rows.Count);
            Assert.Equal(5, (int)properties.GetValue("RowNo", 4));
            Assert.Equal("Organic", (string)properties.GetValue("Name", 4));
            Assert.Equal("N", (string)properties.GetValue("IsChecked", 4));
            Assert.Equal(64, ((SAPbouiCOM.Matrix)form.Items.Item("5").Specific).RowCount);

            Assert.False(form.Items.Item("5").Enabled);
            form.Items.Item("6").Click();
            Assert.Equal("N", form.DataSources.UserDataSources.Item("Ignore").ValueEx);
            Assert.True(form.Items.Item("5").Enabled);
            Assert.True(((SAPbouiCOM.Matrix)form.Items.Item("5").Specific).Columns.Item("2").Editable);
        }
    }
}
