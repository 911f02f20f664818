/*
 * Checks what a choose-from-list pick on the test protocol form's item matrix writes into the
 * line's data source. The database gets QC item group 105 in the configuration and an item QC-7 of
 * that group, purchased, with warehouse LAB. The form's XML is loaded under uid TCLPICK in ADD
 * mode and given one empty item line. The client's "choose" command then picks QC-7 on row 1, and
 * @DORBEFEN_TCL4 record 0 is read back. The Company is disconnected in finally, whatever the
 * asserts do.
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
    /// The test protocol screen's choose-from-list handler (TestProtocolEventHandler.ChooseFromListAfter): an item picked on an
    /// item line becomes the line's item with quantity 1 and the item's default warehouse.
    /// </summary>
    public class TestProtocolItemLinePickTests
    {
        [Fact]
        public void PickedItemComesWithQuantityOneAndItsDefaultWarehouse()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_tclpick", "QualityControl.TestProtocol", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // QC-7 must be a purchased item of the configured QC group, or the item list would
                // refuse it, as TestProtocolItemListTests shows.
                rs.DoQuery("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_QcItmGrp\" = 105");
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ItmsGrpCod\", \"PrchseItem\", \"DfltWH\") VALUES ('QC-7', 'Gauge', 105, 'Y', 'LAB')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml"))
                    .Replace("uid=\"DORBEFEN_TestPrcl\"", "uid=\"TCLPICK\"");
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("TCLPICK");
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                Gui.DBDataSource items = form.DataSources.DBDataSources.Item("@DORBEFEN_TCL4");
                // The empty line gives the matrix a row 1 to choose on.
                if (items.Size == 0)
                    items.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("tprItmMtx").Specific).LoadFromDataSource();

                // Arguments: form uid, matrix, column, row "1" (record 0) and the value picked.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tprItmMtx", "itmCodCol", "1", "QC-7" } });

                Assert.Equal("QC-7", items.GetValue("U_ItemCode", 0).Trim());
                // The quantity is parsed rather than compared as text, so decimal digits in the
                // stored value don't matter. InvariantCulture keeps the parse the same on any
                // machine locale.
                Assert.Equal(1.0, double.Parse(items.GetValue("U_Quantity", 0), System.Globalization.CultureInfo.InvariantCulture));
                Assert.Equal("LAB", items.GetValue("U_WhsCode", 0).Trim());
            }
            finally
            {
                // Disconnecting in finally also releases the Company when an assert fails.
                company.Disconnect();
            }
        }
    }
}
