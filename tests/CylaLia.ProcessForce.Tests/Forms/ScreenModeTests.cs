using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Forms
{
    /// <summary>
    /// Screens put into add and find mode through the client's menu entries: the menu handlers of each screen
    /// run on the items and data sources of its form XML without an error on the status bar.
    /// </summary>
    public class ScreenModeTests
    {
        private static Gui.Form Open(string menu, List<string> messages)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) messages.Add(text); };
            return FormDispatcher.Dispatch(menu).LoadForm();
        }

        /// <summary>A new quality control test takes the first transaction type (goods receipt PO) and its number; the form lays out its sample quantities.</summary>
        [Fact]
        public void ANewQualityControlTestTakesTheFirstTransactionType()
        {
            FreshDatabase.Make("sbo_test_forms_qct", "QualityControl.QualityControlTest", "QualityControl.NcmrTransaction");
            var messages = new List<string>();
            Gui.Form form = Open("DORBEFEN_OQCT", messages);
            ConnectionHolder.Application.ActivateMenuItem("1282");

            Assert.Empty(messages);
            Gui.DBDataSource test = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
            Assert.Equal("PG", test.GetValue("U_TransType", 0).Trim());
            Assert.NotEqual(string.Empty, test.GetValue("DocNum", 0).Trim());
        }

        /// <summary>After a manufacturing order is added the screen, still in add mode, offers the series' next number.</summary>
        [Fact]
        public void AnAddedOrderLeavesTheNextNumberOnTheScreen()
        {
            FreshDatabase.Make("sbo_test_forms_mor", "ManufacturingOrder");
            var messages = new List<string>();
            Gui.Form form = Open("DORBEFEN_6", messages);
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            header.SetValue("U_ItemCode", 0, "MO-BREAD");
            form.Items.Item("1").Click();

            Assert.Empty(messages);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal("2", header.GetValue("DocNum", 0).Trim());
        }

        /// <summary>Add and find mode empty the additional batch details' item name and document numbers shown from the last record.</summary>
        [Fact]
        public void AddAndFindModeEmptyTheBatchDetailsShownValues()
        {
            FreshDatabase.Make("sbo_test_forms_abt", "AdditionalBatchDetails");
            var messages = new List<string>();
            Gui.Form form = Open("DORBEFEN_85", messages);
            foreach (string menu in new[] { "1282", "1281" })
            {
                form.DataSources.UserDataSources.Item("ItmNamDS").ValueEx = "Last item";
                ConnectionHolder.Application.ActivateMenuItem(menu);
                Assert.Equal(string.Empty, form.DataSources.UserDataSources.Item("ItmNamDS").ValueEx);
            }
            Assert.Empty(messages);
        }
    }
}
