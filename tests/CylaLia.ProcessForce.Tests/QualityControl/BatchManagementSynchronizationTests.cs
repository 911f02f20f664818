// The client's batch management screen (form type 65271): saving it in update mode gives the listed batches of
// the selected item their additional batch details from the client's batch data (BatchManagmentEventHandler.3).
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class BatchManagementSynchronizationTests
    {
        [Fact]
        public void SavingTheBatchesGivesThemTheirAdditionalBatchDetails()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_btmgmt", "AdditionalBatchDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\", \"MnfSerial\", \"LotNumber\") VALUES (1, 'I1', 1, 'B1', 'S1', 'L1')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                string uid = "BTM" + Guid.NewGuid().ToString("N").Substring(0, 8);
                string xml = "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"65271\" title=\"Batches\"><items><action type=\"add\">"
                    + "<item uid=\"1\" type=\"4\"><specific caption=\"Update\"/></item>"
                    + "<item uid=\"35\" type=\"127\"><specific><columns><action type=\"add\">" + Columns(6) + "</action></columns></specific></item>"
                    + "<item uid=\"3\" type=\"127\"><specific><columns><action type=\"add\">" + Columns(3) + "</action></columns></specific></item>"
                    + "</action></items></form></action></forms></Application>";
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item(uid);
                var items = (Gui.Matrix)form.Items.Item("35").Specific;
                items.AddRow();
                items.SetCellWithoutValidation(1, 5, "I1");
                items.SelectRow(1, true, false);
                var batches = (Gui.Matrix)form.Items.Item("3").Specific;
                batches.AddRow();
                batches.SetCellWithoutValidation(1, 2, "B1");
                form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "press", new List<string> { uid, "1" } });

                rs.DoQuery("SELECT concat_ws(' ', \"U_ItemCode\", \"U_SysNumber\", \"U_DistNumber\", \"U_SupNumber\", \"U_LotNumber\") FROM \"@DORBEFEN_OABT\"");
                Assert.Equal("I1 1 B1 S1 L1", Convert.ToString(rs.Fields.Item(0).Value));
                form.Close();
            }
            finally
            {
                company.Disconnect();
            }
        }

        static string Columns(int count)
        {
            string result = "";
            for (int i = 0; i < count; i++)
                result += "<column uid=\"c" + i + "\" type=\"16\"/>";
            return result;
        }
    }
}
