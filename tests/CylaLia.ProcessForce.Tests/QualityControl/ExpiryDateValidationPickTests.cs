// The expiry date validation screen's lists (ItemCode, MOR, PickRcpt on the item, manufacturing order and
// pick receipt boxes): the item code and the documents' numbers picked there are what Validate reads.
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
    /// <summary>
    /// Picks an item, a manufacturing order and a pick receipt in the validation screen's lists,
    /// then checks what lands in its user data sources.
    /// </summary>
    public class ExpiryDateValidationPickTests
    {
        [Fact]
        public void PickedItemAndDocumentsFillTheValidationSources()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_expval", "ManufacturingOrder", "PickReceipt");
            try
            {
                // Seeds one row for each list. Both documents have DocEntry 1 but different
                // DocNums, so the asserts can tell the number from the key.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('EX-ITEM', 'Item')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\") VALUES (1, 501)");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OPRE\" (\"DocEntry\", \"DocNum\") VALUES (1, 601)");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ExpValidation").LoadForm();
                // Commands.Run is static and not public, so it is found once by reflection and
                // reused for the three choose commands.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItemCodeTxt", "EX-ITEM" } });
                // Documents are picked by their key, DocEntry 1, not by their number.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MORTxt", "1" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "PORTxt", "1" } });

                var sources = form.DataSources.UserDataSources;
                Assert.Equal("EX-ITEM", sources.Item("ItemCode").ValueEx);
                // The sources get the DocNum of each picked document, 501 and 601, not the key 1
                // that was chosen. The pick receipt box PORTxt fills the source named POR.
                Assert.Equal("501", sources.Item("MOR").ValueEx);
                Assert.Equal("601", sources.Item("POR").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
