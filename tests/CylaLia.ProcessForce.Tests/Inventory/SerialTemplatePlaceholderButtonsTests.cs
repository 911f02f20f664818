// The serial template screen's placeholder buttons (menu DORBEFEN_69): each appends its placeholder to
// its template (item code and counter to the distribution number template, the date to the lot template),
// and the template so built is saved with the record.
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

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// Two facts for the DORBEFEN_69 screen, each on a database with its own name. The first drives
    /// the form through the reflected Commands.Run, and the second drives it through ClientUser's
    /// Open and Do.
    /// </summary>
    public class SerialTemplatePlaceholderButtonsTests
    {
        [Fact]
        public void ThePressedPlaceholdersAreAppendedAndSaved()
        {
            // Each fact passes a different database name to FreshDatabase.Make, so their SN02 and
            // SN03 rows never meet.
            Company company = FreshDatabase.Make("sbo_test_inventory_sertmpl", "SerialTemplate");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Run is a static non-public method looked up on SAPbouiCOM.Commands. Each call
                // passes the application, a verb and an argument list whose first entry is the
                // form's UniqueID.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_69").LoadForm();
                // Menu 1282 puts the form into add mode, as the screen's add tests assert, so the
                // presses below build a new record.
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodeEdt", "SN02" } });
                // The press order fixes the result: ItmBtn then CountBtn appends "%ItemCode%" then
                // "%Counter%" to the distribution template, and swapping them would flip the
                // expected string. LotDateBt adds only to the lot template.
                foreach (string button in new[] { "ItmBtn", "CountBtn", "LotDateBt" })
                    run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, button } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("SELECT \"U_DistTempl\", \"U_LotTempl\" FROM \"@DORBEFEN_OSTM\" WHERE \"Code\" = 'SN02'");
                // Trim drops any padding on the stored value before it is compared.
                Assert.Equal("%ItemCode%%Counter%", rs.Fields.Item(0).Value.ToString().Trim());
                Assert.Equal("%Date%", rs.Fields.Item(1).Value.ToString().Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>
        /// The counter 5 typed on add must survive a later update that changes only the template
        /// name.
        /// </summary>
        [Fact]
        public void AFoundTemplateKeepsItsCounterWhenUpdated()
        {
            Company company = FreshDatabase.Make("sbo_test_inventory_sertmpl_cntr", "SerialTemplate");
            try
            {
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_69");
                user.Do("menu", "1282");
                user.Do("set", form, "CodeEdt", "SN03");
                user.Do("set", form, "DstCntrEdt", "5");
                user.Do("press", form, "1");
                // In find mode, the first press of item 1 finds SN03. The second press, after the
                // name is changed, saves the update.
                user.Do("menu", "1281");
                user.Do("set", form, "CodeEdt", "SN03");
                user.Do("press", form, "1");
                user.Do("set", form, "TmpNamEdt", "Valves");
                user.Do("press", form, "1");
                // The expected "Valves 5" is the name and the counter read back from one row of
                // @DORBEFEN_OSTM.
                Assert.Equal("Valves 5", ClientUser.Rows(company, "SELECT \"U_TemplateName\", \"U_DistCntr\" FROM \"@DORBEFEN_OSTM\" WHERE \"Code\" = 'SN03'"));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
