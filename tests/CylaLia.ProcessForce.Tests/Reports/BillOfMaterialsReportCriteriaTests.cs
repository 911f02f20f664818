// The bill of materials report's selection criteria screen (DORBEFEN_BOMREPCR), opened behind the
// licence check from its form XML: the items picked in its two item choose-from-lists become the
// "from" and "to" of the item range, and "Select All" empties the range and resets the filters.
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

namespace CylaLia.ProcessForce.Tests.Reports
{
    public class BillOfMaterialsReportCriteriaTests
    {
        /// <summary>
        /// Drives the form as a user would by invoking the non-public static Run of
        /// SAPbouiCOM.Commands through reflection, passing the verb and its arguments as a list.
        /// Here 'choose' takes form, item and chosen key, and 'press' takes form and item.
        /// </summary>
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Form).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void TheChosenItemsBoundTheRangeAndSelectAllClearsIt()
        {
            Company company = ApiDatabase.Prepare();
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Deleting the two item codes first lets the insert below succeed when they are
            // already present in the database.
            rs.DoQuery("DELETE FROM \"OITM\" WHERE \"ItemCode\" IN ('BOMREP-A', 'BOMREP-Z')");
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('BOMREP-A', 'A'), ('BOMREP-Z', 'Z')");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_BOMREPCR").LoadForm();
            // Picks BOMREP-A in the 'from' list and BOMREP-Z in the 'to' list. The asserts expect
            // each pick copied into user data sources UD_0 and UD_1.
            Act(application, "choose", form.UniqueID, "txt_Itm_f", "BOMREP-A");
            Act(application, "choose", form.UniqueID, "txt_Item_t", "BOMREP-Z");
            Assert.Equal("BOMREP-A", form.DataSources.UserDataSources.Item("UD_0").Value);
            Assert.Equal("BOMREP-Z", form.DataSources.UserDataSources.Item("UD_1").Value);

            ((Gui.ComboBox)form.Items.Item("cmb_IsDflt").Specific).Select(1, Gui.BoSearchKey.psk_Index);
            // The default-flag combo was moved off its first value just before this press, so the
            // assert below can tell that Select All put it back.
            Act(application, "press", form.UniqueID, "btn_SelAll");
            Assert.Equal("", form.DataSources.UserDataSources.Item("UD_0").Value);
            Assert.Equal("", form.DataSources.UserDataSources.Item("UD_1").Value);
            // Select All empties both range bounds and sets the item group combo back to All.
            Assert.Equal("All", ((Gui.ComboBox)form.Items.Item("cmb_ItmGr").Specific).Value);
            // The default-flag combo must be back on its first valid value, whatever that value
            // is.
            Assert.Equal(((Gui.ComboBox)form.Items.Item("cmb_IsDflt").Specific).ValidValues.Item(0).Value,
                ((Gui.ComboBox)form.Items.Item("cmb_IsDflt").Specific).Value);
        }
    }
}
