// The resources accounting screen (menu DORBEFEN_ORAC), opened behind the licence check: its grid has a row for each
// account of the accounts line; accounts typed or picked there are saved with the code and shown again when found.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    public class ResourcesAccountingScreenTests
    {
        [Fact]
        public void AccountsEnteredInTheGridAreSavedAndFoundAgain()
        {
            // The ResourcesAccounting module alone supplies this screen's tables. OACT is seeded
            // by hand below.
            Company company = FreshDatabase.Make("sbo_test_costing_rscacct", "ResourcesAccounting");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Format codes differ from account codes, so the assertions show that the grid
                // stores and saves the AcctCode values A100 and A200.
                rs.DoQuery(@"INSERT INTO ""OACT"" (""AcctCode"", ""AcctName"", ""FormatCode"") VALUES ('A100', 'Queue time', '51100'), ('A200', 'Work in progress', '13100')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_ORAC").LoadForm();
                // The mode is switched before the code is typed, so that button "1" adds the
                // record.
                application.ActivateMenuItem("1282");
                // Each array is a command name followed by its arguments. Row 0 is typed directly,
                // while row 24 is picked from the list, so both ways of entering an account are
                // saved.
                foreach (string[] command in new[]
                {
                    new[] { "set", form.UniqueID, "racCodBox", "RA01" },
                    new[] { "cell", form.UniqueID, "rscAcct", "acctCode", "0", "A100" },
                    new[] { "choose", form.UniqueID, "rscAcct", "acctCode", "24", "A200" },
                    new[] { "press", form.UniqueID, "1" },
                })
                    run.Invoke(null, new object[] { application, command[0], command.Skip(1).ToList() });
                // Grid row 0 lands in U_QueueTA and row 24 in U_WIP, one grid row per account
                // field of the line.
                rs.DoQuery(@"SELECT ""U_QueueTA"", ""U_WIP"" FROM ""@DORBEFEN_RAC1"" WHERE ""Code"" = 'RA01'");
                Assert.Equal("A100 A200", rs.Fields.Item(0).Value + " " + rs.Fields.Item(1).Value);

                application.ActivateMenuItem("1281");
                // After the menu switch, typing the code and pressing "1" brings RA01 back into
                // the form.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "racCodBox", "RA01" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                Gui.DataTable grid = ((Gui.Grid)form.Items.Item("rscAcct").Specific).DataTable;
                // 27 rows, indices 0 to 26, one per account of the accounts line, filled or not.
                Assert.Equal(27, grid.Rows.Count);
                // The name comes from OACT for the picked code, so row 24 shows A200 with its
                // account name.
                Assert.Equal("A200 Work in progress", grid.GetValue("acctCode", 24) + " " + grid.GetValue("acctName", 24));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
