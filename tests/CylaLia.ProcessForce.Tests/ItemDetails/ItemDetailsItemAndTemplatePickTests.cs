// The item details screen (menu DORBEFEN_1, form DORBEFEN_ItemDetails): the item details picked in the
// item code box's list (CFL_ItemCode) are shown whole, in OK mode, the revisions' costing default open
// only for an item valued by standard price; the evaluation template picked in its box's list
// (CFL_EvalTemplate on ExpETmp) becomes the record's U_ExpTmpl; a planner picked for a new record's revision
// leaves it in add mode (ItemDetailsEventHandler.OnChooseFromListAfter).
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

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    public class ItemDetailsItemAndTemplatePickTests
    {
        [Fact]
        public void ThePickedItemsDetailsAreShownAndThePickedEvaluationTemplateIsTheirs()
        {
            // Creates both the item details and the evaluation template tables, since the second
            // pick reads a template.
            Company company = FreshDatabase.Make("sbo_test_itemdetails_idtpick", "ItemDetails", "ExpiryDateEvalTemplate");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // EvalSystem 'S' marks the item as valued by standard price, which is the case in
            // which the revisions' costing default column must open.
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"EvalSystem\") VALUES ('IDP-1', 'Standard priced', 'S'); " +
                "INSERT INTO \"@DORBEFEN_OEET\" (\"Code\", \"Name\") VALUES ('EVT1', 'Quarterly')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The non-public Commands.Run is looked up once and invoked for every set, press and
            // choose below.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_1").LoadForm();
            // The finally block closes the form and disconnects even when an assert fails.
            try
            {
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "idtItCTbx", "IDP-1" } });
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "idtRmkTbx", "stored remarks" } });
                // Pressing "1" saves a record for IDP-1 with the remarks, which the later pick
                // must bring back.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = 'IDP-1'");
                // The stored record's Code is the key the item code list passes when the record is
                // picked.
                string code = rs.Fields.Item(0).Value.ToString();
                // Menu 1282 puts the form into add mode before the pick.
                application.ActivateMenuItem("1282");
                ((Gui.Matrix)form.Items.Item("idtRevMtx").Specific).Columns.Item("iscDefCol").Editable = false;

                // Choosing the record in the item code box's list must load it whole, e.g. the
                // remarks saved earlier.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "idtItCTbx", code } });

                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("stored remarks", ((Gui.EditText)form.Items.Item("idtRmkTbx").Specific).Value.Trim());
                Assert.True(((Gui.Matrix)form.Items.Item("idtRevMtx").Specific).Columns.Item("iscDefCol").Editable);

                // Picks template EVT1, inserted above, in the ExpETmp box's list.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ExpETmp", "EVT1" } });

                Assert.Equal("EVT1", form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_ExpTmpl", 0).Trim());
                Assert.Equal("EVT1", ((Gui.EditText)form.Items.Item("ExpETmp").Specific).Value.Trim());
                // The template change moves the loaded record from OK into update mode.
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void APlannerPickedOnANewRecordLeavesItInAddMode()
        {
            Company company = FreshDatabase.Make("sbo_test_itemdetails_idtplnr", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Employee 7 is the planner picked below; its empID is the value stored on the
                // revision.
                rs.DoQuery("INSERT INTO \"OHEM\" (\"empID\", \"firstName\", \"lastName\") VALUES (7, 'Ann', 'Lee')");
                var user = new ClientUser();
                // ClientUser.Open returns the form's UID, from which the form object is fetched.
                Gui.Form form = user.Application.Forms.Item(user.Open("DORBEFEN_1"));
                Gui.DBDataSource revisions = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT1");
                // One revision R1 becomes the only line, index 0, which the planner is written to.
                revisions.Clear();
                revisions.InsertRecord(0);
                revisions.SetValue("U_Code", 0, "R1");
                ((Gui.Matrix)form.Items.Item("idtRevMtx").Specific).LoadFromDataSource();
                ((Gui.ComboBox)form.Items.Item("pldevcbx").Specific).ValidValues.Add("R1", "R1");
                // Selecting R1 in the planning tab's revision combo makes it the revision the
                // planner pick applies to.
                user.Do("set", form.UniqueID, "pldevcbx", "R1");

                // Chooses employee 7 in the planner box's list.
                user.Do("choose", form.UniqueID, "pldPlITxt", "7");

                Assert.Equal("7", revisions.GetValue("U_PlanerI", 0).Trim());
                // The form started as a new record and must stay in add mode after the pick.
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
