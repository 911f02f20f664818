// The orderless production screen (form DORBEFEN_OlProd): the template picked in the template box's list
// becomes the document's template and brings in its lines.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Makes a template T1 with two lines, loads the orderless production screen and picks T1 on
    /// it, then checks the document's header and lines.
    /// </summary>
    public class OrderlessProductionTemplatePickTests
    {
        [Fact]
        public void TheTemplatePickedBecomesTheDocumentsTemplateWithItsLines()
        {
            // The database holds the document and template objects, and try/finally disconnects
            // the company even when an assertion fails.
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_olprod", "OrderlessProductionDocument", "OrderlessProductionTemplate");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"@DORBEFEN_OPRT\" (\"Code\", \"Name\") VALUES ('T1', 'Mixing'); " +
                    "INSERT INTO \"@DORBEFEN_PRT1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_BomCode\") VALUES ('T1', 1, 'FG1', 'FG1'), ('T1', 2, 'FG2', 'FG2')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OlProd").LoadForm();

                // The "choose" verb on the TCode item with value T1 stands for picking T1 from
                // that box's list.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "TCode", "T1" } });

                Assert.Equal("T1", form.DataSources.DBDataSources.Item("@DORBEFEN_OPRD").GetValue("U_TemplateCode", 0).Trim());
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PRD1");
                // Both of T1's lines come in, and the second of them has BOM code FG2, matching
                // the template's LineId 2 row.
                Assert.Equal(2, lines.Size);
                Assert.Equal("FG2", lines.GetValue("U_BomCode", 1).Trim());
            }
            finally
            {
                // Runs whether or not the assertions passed.
                company.Disconnect();
            }
        }
    }
}
