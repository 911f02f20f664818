// The test protocol template screen's property lines (menu DORBEFEN_60): a property picked in the property
// column's list (CFL_PropertyCode) becomes the clicked line's property.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class TestProtocolTemplatePropertyPickTests
    {
        [Fact]
        public void APickedPropertyBecomesTheLinesProperty()
        {
            // The property object is created along with the template object so that the property
            // column's list has @DORBEFEN_OTPR to read.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_tptprp", "QualityControl.TestProtocolTemplate", "QualityControl.TestProperty");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Seeds one property with Code 4 and property code PH; the choose below picks it
                // by that Code.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OTPR\" (\"Code\", \"Name\", \"U_TestPrpCode\", \"U_TestPrpName\") VALUES ('4', '4', 'PH', 'Acidity')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_60").LoadForm();
                application.ActivateMenuItem("1282");
                // Clearing the lines data source and giving it one empty record makes the matrix
                // show exactly one row, row 1, which maps to record 0.
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_TPT1");
                lines.Clear();
                lines.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("tptPrpMtx").Specific).LoadFromDataSource();
                // The arguments are the form, the matrix, the column, row 1, and then the picked
                // record's Code 4.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tptPrpMtx", "prpCodCol", "1", "4" } });

                // The line gets the property's own code PH, read from record 0 of the data source.
                Assert.Equal("PH", lines.GetValue("U_PrpCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
