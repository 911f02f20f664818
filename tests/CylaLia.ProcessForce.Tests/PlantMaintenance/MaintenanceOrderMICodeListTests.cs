// The maintenance order screen (form DORBEFEN_MainOrd): the maintainable item list of the order's MI
// code box offers only the items of the order's MI class.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class MaintenanceOrderMICodeListTests
    {
        /// <summary>
        /// Seeds two items of different classes and sets the header's MI class to PUMPS. It then
        /// chooses each item in the MI code box; only the item of that class may reach U_MICode.
        /// </summary>
        [Fact]
        public void TheMICodeListOffersOnlyTheItemsOfTheOrdersClass()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mocfl", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // PUMP1 is of class PUMPS, the class the header will name. FAN1, of class FANS, is
                // the value that must be refused.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_MIClass\") VALUES ('PUMP1', 'Pump 1', 'PUMPS')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_MIClass\") VALUES ('FAN1', 'Fan 1', 'FANS')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                application.ActivateMenuItem("1282");
                var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR");
                // The class is written straight to the header data source after the form loads, so
                // the list filters on it without the class box being touched.
                header.SetValue("U_MIClassCode", 0, "PUMPS");

                // Run is static and non-public, hence the reflection. Its arguments are the
                // application, the command name, and a list of form UID, item and value.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // FAN1 is outside PUMPS, so U_MICode stays empty. PUMP1 is chosen next and must be
                // written. Values are trimmed because GetValue can return them padded.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MICodeTbx", "FAN1" } });
                Assert.Equal("", header.GetValue("U_MICode", 0).Trim());
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MICodeTbx", "PUMP1" } });
                Assert.Equal("PUMP1", header.GetValue("U_MICode", 0).Trim());
            }
            finally
            {
                // Disconnect sits in finally, so the connection closes even if an assertion
                // throws.
                company.Disconnect();
            }
        }
    }
}
