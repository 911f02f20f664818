// The employee and resource calendar tools: two owners picked row by row from the ID column's list (a pick fills
// its row and opens the next), and Update gives both owners' calendars the chosen template's working hours.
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

namespace CylaLia.ProcessForce.Tests.Calendars
{
    public class CalendarToolOwnerListTests
    {
        /// <summary>
        /// Each row names the tool's menu, its owner matrix and ID column, the bare
        /// table-and-values part of the owner insert and of the calendar insert (completed by
        /// prefixing INSERT INTO and an opening quote), and the working hours table to count.
        /// </summary>
        [Theory]
        [InlineData("DORBEFEN_EMCLT", "Employees", "EmpId", "OHEM\" (\"empID\", \"firstName\") VALUES (1, 'Ann'), (2, 'Bob')",
            "@DORBEFEN_OECL\" (\"Code\", \"Name\", \"U_EmployeeId\") VALUES ('1', '1', 1), ('2', '2', 2)", "@DORBEFEN_ECL1")]
        [InlineData("DORBEFEN_RSCLT", "Resources", "RscCode", "@DORBEFEN_ORSC\" (\"Code\", \"U_RscCode\") VALUES ('1', 'R1'), ('2', 'R2')",
            "@DORBEFEN_ORCL\" (\"Code\", \"Name\", \"U_ResourceCode\") VALUES ('1', '1', 'R1'), ('2', '2', 'R2')", "@DORBEFEN_RCL1")]
        public void BothPickedOwnersCalendarsGetTheTemplatesHours(string menu, string matrix, string column, string owners, string calendars, string hours)
        {
            Company company = FreshDatabase.Make("sbo_test_cal_tool_" + column.ToLower(), "Calendars", "Resources");
            try
            {
                var rows = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Seeds both owners, a calendar for each, and template 9 with one MON line from
                // 800 to 1600, the line Update must copy.
                foreach (string insert in new[] { owners, calendars, "@DORBEFEN_OCTL\" (\"Code\", \"Name\", \"U_TemplateCode\") VALUES ('9', '9', 'DAY')",
                    "@DORBEFEN_CTL1\" (\"Code\", \"LineId\", \"U_Day\", \"U_FromTime\", \"U_ToTime\") VALUES ('9', 1, 'MON', 800, 1600)" })
                    rows.DoQuery("INSERT INTO \"" + insert);
                var user = new ClientUser();
                Gui.Application application = user.Application;
                void Act(params string[] args) => user.Do(args);

                Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
                // Picks template 9 through the template box, then owner 1 into row 1 and owner 2
                // into row 2 of the ID column; the second pick relies on the first having opened
                // row 2.
                Act("choose", form.UniqueID, "TmpCodTbx", "9");
                Act("choose", form.UniqueID, matrix, column, "1", "1");
                Act("choose", form.UniqueID, matrix, column, "2", "2");
                Act("press", form.UniqueID, "UpdateBtn");

                // Two MON lines from 800 in the tool's hours table mean each picked owner's
                // calendar received the template's line, one per calendar.
                rows.DoQuery("SELECT \"Code\" FROM \"" + hours + "\" WHERE \"U_Day\" = 'MON' AND \"U_FromTime\" = 800 ORDER BY \"Code\"");
                Assert.Equal(2, rows.RecordCount);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
