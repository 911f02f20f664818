// The additional batch details screen's right click (AdditionalBatchDetailsContextMenueEventHandler): its batch
// traceability entry opens the batch traceability selection screen on the shown batch (item, batch and the
// batch's system number).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    public class AdditionalBatchDetailsContextMenuTests
    {
        /// <summary>
        /// Calls the UI library's non-public Commands.Run through reflection with a command word
        /// and its arguments.
        /// </summary>
        static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        [Fact]
        public void TheTraceabilityEntryOpensTheSelectionOnTheBatch()
        {
            const string database = "sbo_test_inventory_abdmenu";
            FreshDatabase.Make(database, "AdditionalBatchDetails", "QualityControl.QualityControlTest", "QualityControl.Complaint");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                // Details code 9 and batch L1 of item AB-1 share system number 3, which the
                // selection screen should receive.
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OABT"" (""Code"", ""Name"", ""U_ItemCode"", ""U_SysNumber"", ""U_DistNumber"", ""U_Status"") VALUES ('9', '9', 'AB-1', 3, 'L1', 'R');
                    INSERT INTO ""OBTN"" (""AbsEntry"", ""ItemCode"", ""SysNumber"", ""DistNumber"") VALUES (1, 'AB-1', 3, 'L1')", db))
                    insert.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Opens the details screen and finds record 9 on it.
            Gui.Form form = FormOpener.OpenMasterDataForm(FormDispatcher.Dispatch("DORBEFEN_85").LoadForm(), "9");

            // The entry is picked while the right click's menu is shown (between its before and after events).
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Other handlers still get the event; only the before event of this form's right
                // click picks the entry, while the menu is still shown.
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    application.ActivateMenuItem("adtb_btpr");
            };
            // A right click on item 1 of the details screen raises that event.
            Run(application, "rclick", form.UniqueID, "1");

            // The picked entry leaves the batch traceability selection (form type DORBEFEN_BTCr)
            // as the active form.
            Gui.Form selection = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_BTCr", selection.TypeEx);
            Assert.Equal("AB-1", selection.DataSources.UserDataSources.Item("ItemCode").ValueEx);
            Assert.Equal("L1", selection.DataSources.UserDataSources.Item("Batch").ValueEx);
            // System number 3 arrives as the string "3".
            Assert.Equal("3", selection.DataSources.UserDataSources.Item("SysNumber").ValueEx);
        }
    }
}
