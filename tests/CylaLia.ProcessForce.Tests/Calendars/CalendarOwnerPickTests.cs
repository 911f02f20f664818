// The resource and employee calendar screens: the owner picked from the owner box's list (CFL_ResourceCode on the
// resources, CFL_EmployeeId on the employees) becomes the calendar's resource or employee (their handlers write it).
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
    public class CalendarOwnerPickTests
    {
        /// <summary>
        /// Each row gives the screen, its owner box, the insert that creates the owner to pick, the
        /// header table and field that must receive it, the expected value and the table groups
        /// FreshDatabase creates besides the resource calendar's. The employee is stored by id 1
        /// and the resource by its code DRILL.
        /// </summary>
        [Theory]
        [InlineData("DORBEFEN_RscCalendar", "CodeTbx", "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"U_RscCode\") VALUES ('1', 'DRILL')", "@DORBEFEN_ORCL", "U_ResourceCode", "DRILL", "Resources")]
        [InlineData("DORBEFEN_EmpCalendar", "EmpIdTbx", "INSERT INTO \"OHEM\" (\"empID\", \"firstName\") VALUES (1, 'Ann')", "@DORBEFEN_OECL", "U_EmployeeId", "1", "Calendars.EmployeeCalendar")]
        public void ThePickedOwnerBecomesTheCalendars(string screen, string box, string rows, string table, string field, string owner, string tables)
        {
            // The database name ends with the box's first three letters in lower case (cod or
            // emp), so each row gets a database of its own.
            Company company = FreshDatabase.Make("sbo_test_calendars_calown" + box.Substring(0, 3).ToLower(), tables, "Calendars.ResourceCalendar");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(rows);
                // Connects the UI API, hands the application to ConnectionHolder, loads the UI
                // assembly and registers its handlers, all before the screen is loaded.
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch(screen).LoadForm();
                // The screen is put in the mode of menu 1282 before the pick. The choose verb then
                // picks row 1 of the box's list through the non-public Commands.Run, reached by
                // reflection.
                application.ActivateMenuItem("1282");
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, box, "1" } });

                Assert.Equal(owner, form.DataSources.DBDataSources.Item(table).GetValue(field, 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
