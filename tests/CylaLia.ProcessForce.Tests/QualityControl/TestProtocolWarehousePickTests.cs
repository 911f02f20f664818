/*
 * Seeds three warehouses, an item stocked in two of them and a bin in the first one. It then loads
 * the protocol form from its XML under a uid of its own and fills the header in add mode. Two
 * chooses go through the registered handlers: one for a warehouse the item lacks, expected to
 * change nothing, and one for the item's other warehouse, expected to take it and clear the bin.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    /// <summary>
    /// The test protocol screen's warehouse list (CFL_WarehouseCode on tprWhCTbx): the before handler
    /// (TestProtocolEventHandler.LinksAndLookups) offers only the warehouses the protocol's item has, the after handler
    /// (TestProtocolEventHandler.ChooseFromListAfter) makes the picked one the protocol's and clears a bin the new warehouse lacks.
    /// </summary>
    public class TestProtocolWarehousePickTests
    {
        [Fact]
        public void OnlyTheItemsWarehousesArePickedAndABinOfTheOldOneIsCleared()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_whs", "QualityControl.TestProtocol", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // TPW3 has no OITW row for QC-7, so it is the warehouse that should not be
                // accepted.
                rs.DoQuery("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('TPW1', 'Lab', 'Y'), ('TPW2', 'Store', 'Y'), ('TPW3', 'Far away', 'N')");
                // QC-7 is stocked only in TPW1 and TPW2.
                rs.DoQuery("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\") VALUES ('QC-7', 'TPW1'), ('QC-7', 'TPW2')");
                // The only bin, TPW1-A, belongs to TPW1, so it should not stay once the warehouse
                // becomes TPW2.
                rs.DoQuery("INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (901, 'TPW1-A', 'TPW1')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Replaces the form's uid with TCLWHS so that the form is found by that uid after
                // loading.
                string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml"))
                    .Replace("uid=\"DORBEFEN_TestPrcl\"", "uid=\"TCLWHS\"");
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("TCLWHS");
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCL");
                // Makes sure record 0 exists before the values are set.
                if (header.Size == 0)
                    header.InsertRecord(0);
                header.SetValue("U_ItemCode", 0, "QC-7");
                header.SetValue("U_WhsCode", 0, "TPW1");
                // Starts from warehouse TPW1 with its bin TPW1-A.
                header.SetValue("U_BinCode", 0, "TPW1-A");
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                // Choosing TPW3 is expected to change nothing, so both the warehouse and the bin
                // stay as they were.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tprWhCTbx", "TPW3" } });
                Assert.Equal("TPW1", header.GetValue("U_WhsCode", 0).Trim());
                Assert.Equal("TPW1-A", header.GetValue("U_BinCode", 0).Trim());

                // Choosing TPW2, one of the item's warehouses, takes it and clears TPW1's bin to
                // an empty string.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tprWhCTbx", "TPW2" } });
                Assert.Equal("TPW2", header.GetValue("U_WhsCode", 0).Trim());
                Assert.Equal(string.Empty, header.GetValue("U_BinCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
