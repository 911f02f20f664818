// The QC test pool screen's transaction document box (MnfDcNTbx): the transaction type combo points
// it at its type's list (here purchase orders, CFL_PurchaseOrder), whose before handler offers only
// the open orders of the pool's business partner that hold its item, and whose after handler makes
// the order picked the pool's document (U_MnfOrder its DocEntry, the DocNum shown in TrMfDNmDs).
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
    public class QualityControlTestPoolDocumentPickTests
    {
        private static void Act(Gui.Application application, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, args[0], new List<string>(args).GetRange(1, args.Length - 1) });
        }

        [Fact]
        public void APurchaseOrderOfThePartnersItemBecomesThePoolsDocument()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_pooldoc", "QualityControlTestPool");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
                application.ActivateMenuItem("1282");
                Act(application, "set", form.UniqueID, "TrsTypCmb", "PP");
                Assert.Equal("CFL_PurchaseOrder", ((Gui.EditText)form.Items.Item("MnfDcNTbx").Specific).ChooseFromListUID);

                int.TryParse(form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx, out int series);
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OPOR\" (\"DocEntry\", \"DocNum\", \"Series\", \"CardCode\", \"DocStatus\") VALUES (5, 105, " + series + ", 'V1', 'O'), (6, 106, " + series + ", 'V2', 'O')");
                rs.DoQuery("INSERT INTO \"POR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\") VALUES (5, 0, 'QI'), (6, 0, 'QI')");
                Gui.DBDataSource pool = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCP");
                pool.SetValue("U_ItemCode", 0, "QI");
                pool.SetValue("U_BpCode", 0, "V1");

                // Another partner's order is not in the list.
                Act(application, "choose", form.UniqueID, "MnfDcNTbx", "6");
                Assert.Equal("0", pool.GetValue("U_MnfOrder", 0).Trim());

                Act(application, "choose", form.UniqueID, "MnfDcNTbx", "5");
                Assert.Equal("5", pool.GetValue("U_MnfOrder", 0).Trim());
                Assert.Equal("105", form.DataSources.UserDataSources.Item("TrMfDNmDs").ValueEx);
                Assert.Equal("PP", pool.GetValue("U_TransType", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
