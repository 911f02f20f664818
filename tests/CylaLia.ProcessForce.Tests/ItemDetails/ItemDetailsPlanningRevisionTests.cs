// The item details screen's planning data and inventory tabs: choosing another revision in a tab's revision
// combo shows that revision's data (its row of @DORBEFEN_IDT1) in the tab's fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// Both tests share one database through the lazy field; each builds its own record and form
    /// with a fresh id.
    /// </summary>
    public class ItemDetailsPlanningRevisionTests
    {
        // Made once (the client stand-in keeps its connection to a database of the same name).
        private static readonly Lazy<Company> Database = new Lazy<Company>(() => FreshDatabase.Make("sbo_test_itemdetails_idtpln", "ItemDetails"));

        /// <summary>
        /// Invokes the non-public static SAPbouiCOM.Commands.Run by reflection with the command
        /// name and its arguments as a list.
        /// </summary>
        private static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        [Fact]
        public void ChoosingARevisionInThePlanningTabShowsItsPlanningData()
        {
            // R2's row gets planning method M, lead time 5, minimum order 12.5 and a forced
            // primary demand, so each value shown below can only come from R2.
            Gui.Form form = OpenWithTwoRevisions("UPDATE \"@DORBEFEN_IDT1\" SET \"U_PlanningMethod\" = 'M', \"U_LeadTime\" = 5, \"U_MinOrderQty\" = 12.5, \"U_ForcePrimaryDemand\" = 'Y'", "pldevcbx");

            Assert.Equal("M", form.DataSources.UserDataSources.Item("PlnMetUds").Value);
            Assert.Equal("5", form.DataSources.UserDataSources.Item("LedTimUds").Value);
            // Invariant culture makes "12.5" parse the same on any machine culture.
            Assert.Equal(12.5, double.Parse(((Gui.EditText)form.Items.Item("pldMiQTxt").Specific).Value, System.Globalization.CultureInfo.InvariantCulture));
            Assert.True(((Gui.CheckBox)form.Items.Item("pldFpDChx").Specific).Checked);
        }

        [Fact]
        public void ChoosingARevisionManagedByWarehouseInTheInventoryTabLocksTheItemLevelStock()
        {
            // R2 is managed by warehouse and has a maximum stock of 40.
            Gui.Form form = OpenWithTwoRevisions("UPDATE \"@DORBEFEN_IDT1\" SET \"U_ManagInvByWhs\" = 'Y', \"U_MaxStock\" = 40", "inrevcbx");

            Assert.True(((Gui.CheckBox)form.Items.Item("MibwCbx").Specific).Checked);
            Assert.Equal(40, double.Parse(((Gui.EditText)form.Items.Item("invMaxTxt").Specific).Value, System.Globalization.CultureInfo.InvariantCulture));
            // With stock managed per warehouse, the item-level maximum field is shown but
            // disabled, and the warehouse grid's maximum column is visible.
            Assert.False(form.Items.Item("invMaxTxt").Enabled);
            Assert.True(((Gui.Grid)form.Items.Item("invWhsMtx").Specific).Columns.Item("U_MaxStock").Visible);
        }

        /// <summary>
        /// An item details record with revisions R1 and R2 (R2's row changed by the update given) shown
        /// on the screen; the user then chooses R2 in the tab's revision combo.
        /// </summary>
        private static Gui.Form OpenWithTwoRevisions(string updateOfR2, string revisionCombo)
        {
            // The first call makes the database; later calls reuse the same Company.
            Company company = Database.Value;
            // The environment variable and ConnectionHolder.Initialize point the API's document
            // factory at this database before the record is created.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", "Host=127.0.0.1;Username=postgres;Database=sbo_test_itemdetails_idtpln");
            ConnectionHolder.Initialize(null, company);
            // Eight hex characters of a new GUID make this call's record code and form UID unique
            // within the shared database.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var stored = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            stored.Code = stored.Name = stored.U_ItemCode = "I" + id;
            foreach (string revision in new[] { "R1", "R2" })
            {
                // Each Add opens a new revision line, whose U_Code is then set, giving R1 and R2
                // in that order.
                stored.Revisions.Add();
                stored.Revisions.U_Code = revision;
            }
            // Add returns 0 on success; the error description becomes the assert message
            // otherwise.
            Assert.True(stored.Add() == 0, stored.ErrorDescription);
            var rs = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            // The WHERE clause limits the given update to R2 of this call's record, leaving R1
            // unchanged.
            rs.DoQuery(updateOfR2 + " WHERE \"Code\" = 'I" + id + "' AND \"U_Code\" = 'R2'");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Replacing the uid gives each call's form its own UID, "IDT" + id, so forms from both
            // tests can be open at once.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml"))
                .Replace("uid=\"DORBEFEN_ItemDetails\"", "uid=\"IDT" + id + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("IDT" + id);
            // The stored record is read back by its key and loaded onto the form, so the form
            // shows it with both revisions.
            var shown = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            Assert.True(shown.GetByKey("I" + id) == 0, shown.ErrorDescription);
            (shown as UIUDOBean).LoadToForm(form);
            // The revisions offered by the tab's combo (filled from the record when it loads).
            var revisions = (Gui.ComboBox)form.Items.Item(revisionCombo).Specific;
            revisions.ValidValues.Add("R1", "R1");
            revisions.ValidValues.Add("R2", "R2");

            // Setting the combo to R2 is the user's choice that must load R2's data into the tab's
            // fields.
            Run(application, "set", form.UniqueID, revisionCombo, "R2");
            return form;
        }
    }
}
