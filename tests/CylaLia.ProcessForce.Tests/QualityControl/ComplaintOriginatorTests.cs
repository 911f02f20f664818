// The complaint screen: a name typed in the originator box and its list opened lists the employees
// whose "first last" name begins with it, and the employee picked there becomes the complaint's
// originator (number and name).
using System;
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
    public class ComplaintOriginatorTests
    {
        [Fact]
        public void ATypedNameChosenInTheOriginatorListSetsThatEmployeeAsOriginator()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_cplorg", "QualityControl.Complaint");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("DELETE FROM \"OHEM\"");
                rs.DoQuery("INSERT INTO \"OHEM\" (\"empID\", \"firstName\", \"lastName\") VALUES (7, 'Anna', 'Berg'), (8, 'Bert', 'Anders'), (9, 'Carl', 'Nils')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
                ((Gui.EditText)form.Items.Item("OrgTbx").Specific).Value = "Anna B";

                // The user opens the originator box's list ("choose <form> OrgTbx ..."): the screen
                // lists the employees in its data selector instead.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OrgTbx", "7" } });

                Gui.Form selector = null;
                for (int i = 0; i < application.Forms.Count; i++)
                    if (application.Forms.Item(i).TypeEx == "DORBEFEN_DataSelector")
                        selector = application.Forms.Item(i);
                Assert.NotNull(selector);
                Gui.DataTable listed = selector.DataSources.DataTables.Item("dataTable");
                Assert.Equal(1, listed.Rows.Count);
                Assert.Equal(7, Convert.ToInt32(listed.GetValue("empID", 0)));

                // The employee picked there goes back to the complaint screen's handler when the selector closes.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                Gui.DBDataSource complaint = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                Assert.Equal("7", complaint.GetValue("U_Originator", 0).Trim());
                Assert.Equal("Anna Berg", complaint.GetValue("U_OriginNam", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
