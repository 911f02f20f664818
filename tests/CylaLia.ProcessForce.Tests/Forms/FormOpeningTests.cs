// The add-on's own forms as a click on their menu entry opens them: the framework finds the
// [LoadForm] initializer of the entry, checks its licences (the licence server stand-in refuses), and
// behind that check loads the form XML shipped with the add-on and initializes it.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Forms
{
    public class FormOpeningTests
    {
        [Fact]
        public void TheLabelsMenuIsRefusedWithoutALicenceAndBehindTheCheckTheFormOpensFromItsXml()
        {
            InstallLabelTable(CylaLia.ProcessForce.Tests.API.ApiDatabase.Prepare());
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"DORBEFEN_61\" FatherUID=\"4352\" String=\"Labels\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int openForms = application.Forms.Count;

            application.ActivateMenuItem("DORBEFEN_61");
            Assert.Equal(openForms, application.Forms.Count);

            Form form = FormDispatcher.Dispatch("DORBEFEN_61").LoadForm();
            Assert.Equal(openForms + 1, application.Forms.Count);
            Assert.Equal("DORBEFEN_Label", form.TypeEx);
            Assert.True(form.Visible);
            Assert.Equal(BoFormItemTypes.it_BUTTON, form.Items.Item("1").Type);
            Assert.Equal(BoFormItemTypes.it_BUTTON, form.Items.Item("2").Type);
        }

        /// <summary>The labels' table (DORBEFEN_OLAB) the form's data source reads, as the database install leaves it.</summary>
        static void InstallLabelTable(SAPbobsCOM.Company company)
        {
            var table = company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserTables) as SAPbobsCOM.UserTablesMD;
            if (table.GetByKey("DORBEFEN_OLAB"))
            {
                return;
            }
            table.TableName = "DORBEFEN_OLAB";
            table.TableDescription = "Labels";
            table.TableType = SAPbobsCOM.BoUTBTableType.bott_MasterData;
            Assert.Equal(0, table.Add());
            foreach (string name in new[] { "LabelCode", "LabelName", "Remarks" })
            {
                var field = company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields) as SAPbobsCOM.UserFieldsMD;
                field.TableName = "@DORBEFEN_OLAB";
                field.Name = name;
                field.Description = name;
                field.Type = SAPbobsCOM.BoFieldTypes.db_Alpha;
                field.EditSize = 100;
                Assert.Equal(0, field.Add());
            }
        }
    }
}
