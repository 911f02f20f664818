// The down time screen: a remark typed on a reason line (the first one added with Data > Add Row) stays when the
// next reason is picked from the list (the pick writes the lines back into the form) and is saved with the down time.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class DownTimeReasonRemarkTests
    {
        [Fact]
        public void ARemarkTypedOnAReasonLineIsSavedAfterTheNextReasonIsPicked()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_downtime_reasonrmk", "DownTime", "DownTimeReason");
            try
            {
                var rows = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rows.DoQuery("INSERT INTO \"@DORBEFEN_ODTRS\" (\"Code\", \"Name\") VALUES ('R01', 'Breakdown'), ('R02', 'Cleaning')");
                var user = new ClientUser();
                Gui.Application application = user.Application;
                void Act(params string[] args) => user.Do(args);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_DownTime").LoadForm();
                application.ActivateMenuItem("1282");
                Act("rclick", form.UniqueID, "Reasons");
                Act("menu", "1292");
                Act("choose", form.UniqueID, "Reasons", "rccol", "1", "R01");
                Act("cell", form.UniqueID, "Reasons", "rmkcol", "1", "motor stalled");
                Act("choose", form.UniqueID, "Reasons", "rccol", "2", "R02");
                Act("press", form.UniqueID, "1");

                rows.DoQuery("SELECT \"U_Remarks\" FROM \"@DORBEFEN_DTM1\" WHERE \"U_ReasonCode\" = 'R01'");
                Assert.Equal("motor stalled", rows.Fields.Item("U_Remarks").Value);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
