// The inspector screen (form DORBEFEN_Inspector): the group, employee and warehouse picked in their boxes'
// lists become the inspector's group, employee and warehouse, with the group's name, the employee's names
// and the warehouse's name shown beside them.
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Opens the inspector screen from menu DORBEFEN_46 on a database of its own, then picks a
    /// group, an employee and a warehouse through the client's choose command.
    /// </summary>
    public class InspectorChoicesTests
    {
        [Fact]
        public void TheGroupEmployeeAndWarehousePickedBecomeTheInspectors()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_insp", "QualityControl.Inspector", "QualityControl.InspectorGroup");
            try
            {
                // Seeds one employee, one warehouse and one inspector group. The group's key Code
                // is 1 while its own code is G1, so the asserts show which of the two the
                // inspector keeps.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OHEM\" (\"empID\", \"firstName\", \"lastName\") VALUES (7, 'Anna', 'Berg')");
                rs.DoQuery("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('QC', 'Quality store')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OING\" (\"Code\", \"Name\", \"U_InsGrpCode\", \"U_InsGrpName\") VALUES ('1', '1', 'G1', 'Line checkers')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_46").LoadForm();

                // Commands.Run is static and not public, so it is fetched once by reflection. Each
                // choose call names the form's unique ID, the box and the key of the picked row.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "insGrCTbx", "1" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "empIdTbx", "7" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "whsCodTbx", "QC" } });

                // Values from the database data source are trimmed so that surrounding padding
                // does not affect the comparison.
                Gui.DBDataSource inspector = form.DataSources.DBDataSources.Item("@DORBEFEN_OINS");
                // The group picked by key 1 is stored by its own code G1.
                Assert.Equal("G1", inspector.GetValue("U_InsGrpCode", 0).Trim());
                Assert.Equal("7", inspector.GetValue("U_EmployeeId", 0).Trim());
                Assert.Equal("QC", inspector.GetValue("U_WhsCode", 0).Trim());
                Gui.UserDataSources shown = form.DataSources.UserDataSources;
                // Beside the codes the screen shows the group's name, the employee's last name
                // Berg and the warehouse's name from OWHS.
                Assert.Equal("Line checkers", shown.Item("InGrNamDs").ValueEx);
                Assert.Equal("Berg", shown.Item("InEmpLsDs").ValueEx);
                Assert.Equal("Quality store", shown.Item("InWhsCdDs").ValueEx);
            }
            finally
            {
                // Disconnects the company from FreshDatabase.Make even when an assertion fails.
                company.Disconnect();
            }
        }
    }
}
