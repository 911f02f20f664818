// The client's goods receipt PO screen (form type 143) as the add-on extends it: on load it shows the
// "from inventory transfer" button with its list of transfers; the test protocol picked for a receipt
// line opens a new QC test of that receipt (transaction type PG) and its vendor.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using static CylaLia.Core.UI.UIInitializator;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    public class GoodsReceiptPoScreenTests
    {
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        /// <summary>A fresh database with the rows given, and a receipt screen (the client's items the add-on uses).</summary>
        static Gui.Form Open(string database, string uid, string rows, out Gui.Application application)
        {
            Company company = FreshDatabase.Make(database, "QualityControl.QualityControlTest", "QualityControl.TestProtocol");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(rows);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"143\" title=\"Goods Receipt PO\" mode=\"1\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OPDN\"/><datasource tablename=\"PDN1\"/></action></dbdatasources></datasources>" +
                "<items><action type=\"add\"><item uid=\"4\" type=\"16\"/><item uid=\"81\" type=\"113\"/><item uid=\"10000330\" type=\"4\" left=\"300\" top=\"5\" width=\"80\" height=\"19\"/>" +
                "<item uid=\"38\" type=\"127\"><specific><columns><action type=\"add\">" +
                "<column uid=\"1\" type=\"16\"><databind databound=\"1\" table=\"PDN1\" alias=\"ItemCode\"/></column><column uid=\"257\" type=\"16\"/><column uid=\"U_Revision\" type=\"16\"/>" +
                "</action></columns></specific></item></action></items></form></action></forms></Application>";
            application.LoadBatchActions(ref xml);
            return application.Forms.Item(uid);
        }

        [Fact]
        public void TheReceiptShowsTheFromInventoryTransferButtonWithTheVendorsTransfers()
        {
            Gui.Form form = Open("sbo_test_pick_grpobtn", "GRPOBTN",
                "INSERT INTO \"OWTR\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (11, 11, 'V100'), (12, 12, 'V200')", out Gui.Application application);
            Gui.Item button = form.Items.Item("DORBEFEN_ItBtn");
            Assert.True(button.Visible);
            Assert.Equal(form.Items.Item("10000330").Top, button.Top);
            Assert.Equal("DORBEFEN_ItCFL", ((Gui.Button)button.Specific).ChooseFromListUID);
            Gui.ChooseFromList transfers = form.ChooseFromLists.Item("DORBEFEN_ItCFL");
            Assert.Equal("67", transfers.ObjectType);

            // With the vendor typed, the button's list holds that vendor's transfers only (another's is not there to choose).
            run.Invoke(null, new object[] { application, "set", new List<string> { "GRPOBTN", "4", "V100" } });
            run.Invoke(null, new object[] { application, "choose", new List<string> { "GRPOBTN", "DORBEFEN_ItBtn", "12" } });
            Gui.Conditions conditions = transfers.GetConditions();
            Assert.Equal("1 CardCode V100", conditions.Count + " " + conditions.Item(0).Alias + " " + conditions.Item(0).CondVal);
        }

        [Fact]
        public void TheTestProtocolPickedForAReceiptLineOpensANewTestOfTheReceipt()
        {
            Gui.Form form = Open("sbo_test_pick_grpoqct", "GRPOQCT",
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('GRPOQ', 'Item'); " +
                "INSERT INTO \"OPDN\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (901, 901, 'V100'); INSERT INTO \"PDN1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\") VALUES (901, 0, 'GRPOQ', 5); " +
                "INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_TestPrclCode\", \"U_ItemCode\", \"U_TrsPurGdsRcptPo\") VALUES ('1', '1', 'TP1', 'GRPOQ', 'Y'), ('2', '2', 'TP2', 'GRPOQ', 'Y')",
                out Gui.Application application);
            form.DataSources.DBDataSources.Item("OPDN").Query();
            form.DataSources.DBDataSources.Item("PDN1").Query();
            ((Gui.Matrix)form.Items.Item("38").Specific).LoadFromDataSource();
            form.Mode = Gui.BoFormMode.fm_OK_MODE;

            // The user's right click on the receipt's line and, while the context menu is up, its entry that creates a QC test;
            // then the second protocol listed.
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == "GRPOQCT")
                    run.Invoke(null, new object[] { application, "menu", new List<string> { "DORBEFEN_CreateQualityControlTest|GRPOQCT|1", "GRPOQCT" } });
            };
            run.Invoke(null, new object[] { application, "rclick", new List<string> { "GRPOQCT", "38", "1", "1" } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            Gui.Form test = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_QCTest", test.TypeEx);
            Gui.DBDataSource header = test.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
            Assert.Equal("TP2 PG V100 901", string.Join(" ", header.GetValue("U_TestProtocolNo", 0).Trim(), header.GetValue("U_TransType", 0).Trim(),
                header.GetValue("U_BpCode", 0).Trim(), header.GetValue("U_MnfOrder", 0).Trim()));
        }
    }
}
