// The test protocol screen (form DORBEFEN_TestPrcl): an item line's item list offers only purchased items
// of the QC item group set in the configuration, and the item picked there becomes the line's item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Builds one item of each kind: QC-1 is purchased and in group 105, QC-2 is in group 105 but
    /// not purchased, and FG-1 is purchased but in group 100. It then picks them one after another
    /// on the same line.
    /// </summary>
    public class TestProtocolItemListTests
    {
        [Fact]
        public void OnlyPurchasedItemsOfTheQcItemGroupCanBeTheLinesItem()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_tclitm", "QualityControl.TestProtocol", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The configured group 105 is what the item list filters on. FG-1's group 100 is
                // outside it.
                rs.DoQuery("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_QcItmGrp\" = 105");
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItmsGrpCod\", \"PrchseItem\") VALUES ('QC-1', 105, 'Y'), ('QC-2', 105, 'N'), ('FG-1', 100, 'Y')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml"))
                    .Replace("uid=\"DORBEFEN_TestPrcl\"", "uid=\"TCLITM\"");
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("TCLITM");
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                Gui.DBDataSource items = form.DataSources.DBDataSources.Item("@DORBEFEN_TCL4");
                // One empty line is added so the matrix has a row 1 on which to choose.
                if (items.Size == 0)
                    items.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("tprItmMtx").Specific).LoadFromDataSource();

                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // The refused items come first. While FG-1 and QC-2 are tried, the line is still
                // empty, so "" shows each was refused, not merely replaced. Trace: FG-1 gives "",
                // QC-2 gives "", QC-1 gives "QC-1".
                foreach (string item in new[] { "FG-1", "QC-2", "QC-1" })
                {
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tprItmMtx", "itmCodCol", "1", item } });
                    ((Gui.Matrix)form.Items.Item("tprItmMtx").Specific).FlushToDataSource();
                    Assert.Equal(item == "QC-1" ? "QC-1" : "", items.GetValue("U_ItemCode", 0).Trim());
                }
            }
            finally
            {
                // Runs on every outcome, so the Company is never left connected after the test.
                company.Disconnect();
            }
        }
    }
}
