// The item details screen's partner relations of a property line: a right-click on a property row
// offers the relations entry; clicking it opens the relations screen over that line's partners
// (table DORBEFEN_IDT11, BaseLineNum the property line's number); a partner picked there shows with
// its name and OK puts it back on the item details screen under that property line.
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

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    public class ItemDetailsBusinessPartnerRelationsTests
    {
        /// <summary>
        /// Calls the non-public static SAPbouiCOM.Commands.Run by reflection, passing the command
        /// name and the arguments as a list, e.g. "press" with the form UID and item "1".
        /// </summary>
        private static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        [Fact]
        public void APartnerPickedForAPropertyLineComesBackUnderThatLine()
        {
            // Makes the database with the item details tables and returns a connected Company used
            // for the partner insert below.
            Company company = FreshDatabase.Make("sbo_test_bom_idbprel", "ItemDetails");
            // Eight hex characters of a new GUID keep the card code, item code and form UID of
            // this run apart from those of earlier runs.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var rs = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            // Adds the partner that is later picked; its name is what the relations screen must
            // show next to the code.
            rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('C" + id + "', 'Acme Foods')");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Replacing the uid gives this run's form the UID "IDT" + id, which is how the form is
            // fetched on the next lines.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml"))
                .Replace("uid=\"DORBEFEN_ItemDetails\"", "uid=\"IDT" + id + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("IDT" + id);
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT");
            header.SetValue("Code", 0, "I" + id);
            header.SetValue("Name", 0, "I" + id);
            header.SetValue("U_ItemCode", 0, "I" + id);
            Gui.DBDataSource properties = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT4");
            // Guarantees a record at index 0 before its fields are set.
            if (properties.Size == 0)
                properties.InsertRecord(0);
            properties.SetValue("U_PrpCode", 0, "COLOUR");
            // Line number 7 is the value expected back as U_BaseLineNum at the end, tying the
            // partner to this property line.
            properties.SetValue("U_LineNum", 0, "7");
            ((Gui.Matrix)form.Items.Item("idtPrpMtx").Specific).LoadFromDataSource();

            // The user's right-click on the first property row offers the relations entry, which the user clicks.
            const string entry = "DORBEFEN_BusinessPartnerRel|DORBEFEN_ItemDetails|1";
            // Set only during the before-action of a right-click on this form, and only if the
            // relations entry exists at that moment.
            bool offered = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Letting the event bubble keeps the form's own right-click handling running after
                // this check.
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    offered = form.Menu.Exists(entry);
            };
            // Right-clicks row 1 of the property matrix's code column.
            Run(application, "rclick", form.UniqueID, "idtPrpMtx", "prpCodCol", "1");
            Assert.True(offered);
            // A menu click is raised twice, first with BeforeAction true and then false; the event
            // object is built through its non-public constructor and its properties are set by
            // reflection.
            foreach (bool before in new[] { true, false })
            {
                var click = (Gui.MenuEvent)Activator.CreateInstance(typeof(Gui.MenuEvent), true);
                typeof(Gui.MenuEvent).GetProperty("MenuUID").SetValue(click, entry);
                typeof(Gui.MenuEvent).GetProperty("BeforeAction").SetValue(click, before);
                typeof(Gui.Application).GetMethod("RaiseMenuEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { click });
            }
            // The relations model is kept as the item details form's "manager" resource; a null
            // here means the menu click did not set it up.
            var model = FormDataHolder.GetResource(form.UniqueID, "manager") as IBusinessPartnerRelationsModel;
            Assert.NotNull(model);
            // The relations screen's UID is read from the item details form's ChildFrmID user data
            // source.
            Gui.Form relations = application.Forms.Item(form.DataSources.UserDataSources.Item("ChildFrmID").Value);

            // The partner picked on the line's first row (as the relations screen's card code list passes it).
            model.UpdateBusinessPartnerRelation(0, new List<string> { "C" + id });
            // The relations grid's row 0 must carry the picked code and the partner's name taken
            // from OCRD.
            Gui.DataTable lines = relations.DataSources.DataTables.Item("BusinessPartnerRels");
            Assert.Equal("C" + id, (string)lines.GetValue("U_CardCode", 0));
            Assert.Equal("Acme Foods", (string)lines.GetValue("CardName", 0));

            // Pressing button "1" on the relations screen puts its lines back on the item details
            // form.
            Run(application, "press", relations.UniqueID, "1");
            Gui.DBDataSource partners = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT11");
            // The partner comes back in the item details form's DORBEFEN_IDT11 data source with
            // the property line's number 7 as its base line.
            Assert.Equal("C" + id, partners.GetValue("U_CardCode", 0).Trim());
            Assert.Equal("7", partners.GetValue("U_BaseLineNum", 0).Trim());
        }
    }
}
