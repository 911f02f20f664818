// The shift screen (menu DORBEFEN_21): a shift typed into its code, name and remarks boxes is added, and a find
// on its code brings it back.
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
    public class ShiftScreenTests
    {
        [Fact]
        public void AShiftTypedIntoItsBoxesIsAddedAndFound()
        {
            // Make returns the connected company; the finally block disconnects it even when an
            // assertion fails.
            Company company = FreshDatabase.Make("sbo_test_cal_shift", "Shifts");
            try
            {
                var user = new ClientUser();
                Gui.Application application = user.Application;
                // Act hands each step to ClientUser.Do, e.g. "set" with form UID, item and text,
                // or "press" with form UID and item.
                void Act(params string[] args) => user.Do(args);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_21").LoadForm();
                application.ActivateMenuItem("1282");
                Act("set", form.UniqueID, "ShfCodTbx", "S1");
                Act("set", form.UniqueID, "ShfNamTbx", "Morning");
                Act("set", form.UniqueID, "ShfRmkTbx", "six to two");
                Act("press", form.UniqueID, "1");
                // After the save only the code is typed, so the second press of item 1 looks the
                // shift up by S1.
                application.ActivateMenuItem("1281");
                Act("set", form.UniqueID, "ShfCodTbx", "S1");
                Act("press", form.UniqueID, "1");

                Gui.DBDataSource shift = form.DataSources.DBDataSources.Item("@DORBEFEN_OSHF");
                // Name and remarks are trimmed and joined, so one assertion checks both fields of
                // the found record.
                Assert.Equal("Morning six to two", shift.GetValue("U_ShfName", 0).Trim() + " " + shift.GetValue("U_ShfRemarks", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
