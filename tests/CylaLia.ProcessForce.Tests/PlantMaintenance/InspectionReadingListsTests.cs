// The inspection reading screen's lists (InspectionReadingEventHandler, InspectionReadingResources): the item list
// offers the items with an effective meter of their own (not inherited), the order list the item's released orders.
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
    /// <summary>
    /// Each choose command below offers a value to a field's list, and the asserts then read
    /// whether the header took it. A field left empty means the value was not on offer.
    /// </summary>
    public class InspectionReadingListsTests
    {
        [Fact]
        public void TheListsOfferTheItemsOwnMetersAndTheItemsReleasedOrders()
        {
            // The returned Company is used for the seed inserts and is disconnected in the finally
            // block even when an assert fails.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_irlists", "PlantMaintenance", "CommonMasterData");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('MI1', 'MI1'), ('MI2', 'MI2')");
            // MI1's only meter line has U_Inherited 'N' and MI2's has 'Y'. Both use meter type
            // RUNH, so the two items differ only in whether the meter is their own.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT1\" (\"Code\", \"LineId\", \"U_EMType\", \"U_Inherited\") VALUES ('MI1', 1, 'RUNH', 'N'), ('MI2', 1, 'RUNH', 'Y')");
            // Both orders belong to MI1. Order 1 has status SC and order 2 has RL, so the two
            // orders differ by status alone.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMTR\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_MOStatus\") VALUES (1, 1, 'MI1', 'SC'), (2, 2, 'MI1', 'RL')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Commands.Run is a non-public static method of the SAPbouiCOM assembly. It is reached
            // by reflection and invoked with the application, a command word and that command's
            // argument list.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InspRead").LoadForm();
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OIRD");
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "MI2" } });
                Assert.Equal("", header.GetValue("U_MICode", 0).Trim());
                // MI1 must be chosen before the order choices, because both orders name MI1 and
                // the order list offers the chosen item's orders.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCodeTbx", "MI1" } });
                Assert.Equal("MI1", header.GetValue("U_MICode", 0).Trim());

                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MainOrdTbx", "1" } });
                Assert.Equal("", header.GetValue("U_MaintenanceOrder", 0).Trim());
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MainOrdTbx", "2" } });
                Assert.Equal("2", header.GetValue("U_MaintenanceOrder", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
