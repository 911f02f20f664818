// The test property screen's business partner relations: its context menu entry opens the relations
// screen over the property's partner lines (table DORBEFEN_TPR2); a partner picked there shows with
// its name, OK puts the lines back on the property's screen, and adding the property saves them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tests.API;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using static CylaLia.Core.UI.UIInitializator;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// One test drives the property screen through a right-click, a two-phase menu click, the
    /// relations model and two OK presses, then reads the saved partner line back from the
    /// database.
    /// </summary>
    public class TestPropertyBusinessPartnerRelationsTests
    {
        private static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        [Fact]
        public void APartnerPickedInTheRelationsIsSavedWithTheTestProperty()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_tpbprel", "QualityControl.TestProperty");
            // Eight hex characters from a new GUID make the partner code, the property code and
            // the form uid unique for each run, so earlier rows or open forms cannot clash with
            // them.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var rs = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('C" + id + "', 'Acme Labs')");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Loads the form XML copied beside the test binaries and replaces its uid, so the form
            // opens as TPR plus the id.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProperty/DORBEFEN_TestPropertyForm.xml"))
                .Replace("uid=\"DORBEFEN_TestPrp\"", "uid=\"TPR" + id + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("TPR" + id);
            // Add mode makes the later press of "1" add the property with the header values set
            // below.
            form.Mode = Gui.BoFormMode.fm_ADD_MODE;
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTPR");
            header.SetValue("Code", 0, "P" + id);
            header.SetValue("Name", 0, "P" + id);
            header.SetValue("U_TestPrpCode", 0, "P" + id);
            header.SetValue("U_TestPrpName", 0, "pH");

            // The user's right-click on the property screen offers the relations entry, which the user clicks.
            const string entry = "DORBEFEN_BusinessPartnerRel|DORBEFEN_TestPrp|";
            bool offered = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                // Only the before event is checked, because the entry has to be on the form's menu
                // while the right-click is still under way.
                if (info.BeforeAction)
                    offered = application.Forms.Item(form.UniqueID).Menu.Exists(entry);
            };
            Run(application, "rclick", form.UniqueID, "tprCodTbx");
            Assert.True(offered);
            // The click is raised twice, before and then after, in the same two phases as a
            // client's menu click, so a handler that acts in either phase runs.
            foreach (bool before in new[] { true, false })
            {
                // MenuEvent has no public constructor, so it is created through Activator with
                // nonPublic true and filled by reflection.
                var click = (Gui.MenuEvent)Activator.CreateInstance(typeof(Gui.MenuEvent), true);
                typeof(Gui.MenuEvent).GetProperty("MenuUID").SetValue(click, entry);
                typeof(Gui.MenuEvent).GetProperty("BeforeAction").SetValue(click, before);
                typeof(Gui.Application).GetMethod("RaiseMenuEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { click });
            }
            // The click's handler keeps the relations model under the form's uid and the key
            // "manager"; null would mean the click opened nothing.
            var model = FormDataHolder.GetResource(form.UniqueID, "manager") as IBusinessPartnerRelationsModel;
            Assert.NotNull(model);
            // ChildFrmID holds the uid of the relations form opened from this property form.
            Gui.Form relations = application.Forms.Item(form.DataSources.UserDataSources.Item("ChildFrmID").Value);
            Assert.Equal("DORBEFEN_BPRel", relations.TypeEx);

            // A row added (the grid's add-row entry) and the partner picked on it (as the relations
            // screen's card code list passes it).
            model.AddBusinessPartnerRelation();
            // Row 0, which was just added, gets the partner code, and the grid then shows CardName
            // from OCRD beside it.
            model.UpdateBusinessPartnerRelation(0, new List<string> { "C" + id });
            Gui.DataTable lines = relations.DataSources.DataTables.Item("BusinessPartnerRels");
            Assert.Equal("C" + id, (string)lines.GetValue("U_CardCode", 0));
            Assert.Equal("Acme Labs", (string)lines.GetValue("CardName", 0));

            // OK on the relations screen copies its lines to @DORBEFEN_TPR2 on the property form.
            Run(application, "press", relations.UniqueID, "1");
            Assert.Equal("C" + id, form.DataSources.DBDataSources.Item("@DORBEFEN_TPR2").GetValue("U_CardCode", 0).Trim());
            // OK on the property form, still in add mode, adds the property together with its
            // partner lines.
            Run(application, "press", form.UniqueID, "1");

            // Filtering by both codes counts only this run's line, and exactly one must exist.
            rs.DoQuery("SELECT \"U_CardCode\" FROM \"@DORBEFEN_TPR2\" WHERE \"Code\" = 'P" + id + "' AND \"U_CardCode\" = 'C" + id + "'");
            Assert.Equal(1, rs.RecordCount);
        }
    }
}
