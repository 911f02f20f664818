// The maintainable item screen: the equipment card list offers the cards of the item only (MaintainableItemEventHandler.OnChooseFromListBefore),
// and the card picked there puts its serial number into the item's equipment card (MaintainableItemEventHandler.OnChooseFromListAfter).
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
    public class MaintainableItemEquipmentCardPickTests
    {
        [Fact]
        public void TheListHoldsTheItemsCardsAndThePickedSerialIsTaken()
        {
            // Three serial number cards go straight into OINS: cards 1 and 2 for PRESS and card 3
            // for LATHE. A list kept to item PRESS therefore holds SN-1 and SN-2 and leaves out
            // SN-3.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_cards", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder", "CommonMasterData.Class");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"OINS\" (\"insID\", \"itemCode\", \"internalSN\") VALUES (1, 'PRESS', 'SN-1'), (2, 'PRESS', 'SN-2'), (3, 'LATHE', 'SN-3')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Status bar texts are collected so the refusal for a missing item code can be checked
            // by the message key it shows.
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(text);
            // Run drives the client by reflection. Its choose command takes the form, the item and
            // the card picked from the list.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT");
            // No item code yet: the list does not open.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "EquipNoTbx", "1" } });
            // Without an item code, the handler reports the message key instead of opening the
            // list. The equipment card stays empty.
            Assert.Contains("DORBEFEN_MaintainableItem_ItemCodeIsEmpty", messages);
            Assert.Equal("", header.GetValue("U_EquipmentCard", 0).Trim());

            // The item code is written straight into the header record, which is the value the
            // list is kept to.
            header.SetValue("U_ItemCode", 0, "PRESS");
            // Card 3 is LATHE's SN-3. The list for PRESS leaves it out, so the pick takes nothing
            // and the equipment card stays empty.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "EquipNoTbx", "3" } });
            Assert.Equal("", header.GetValue("U_EquipmentCard", 0).Trim());
            // The list holds exactly two conditions after the before-handler ran for PRESS. Only
            // their count is checked, not their content.
            Assert.Equal(2, form.ChooseFromLists.Item("CFLEquipmentCards").GetConditions().Count);
            // Card 2 belongs to PRESS, so its serial number SN-2 is written into U_EquipmentCard.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "EquipNoTbx", "2" } });
            Assert.Equal("SN-2", header.GetValue("U_EquipmentCard", 0).Trim());
            // Closes the company connection that FreshDatabase.Make returned.
            company.Disconnect();
        }
    }
}
