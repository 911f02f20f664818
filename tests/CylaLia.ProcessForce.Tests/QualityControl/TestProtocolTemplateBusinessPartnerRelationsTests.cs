// The test protocol template screen's business partner relations: the context menu entry on a
// property row opens the relations screen over that line's partners (table DORBEFEN_TPT2); a partner
// picked there comes back on the template's screen under the line (BaseLineNum: the line's LineNum).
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
    public class TestProtocolTemplateBusinessPartnerRelationsTests
    {
        /// <summary>
        /// Calls the non-public static SAPbouiCOM.Commands.Run through reflection, passing the
        /// command name and its arguments as a List&lt;string&gt;. This is the same call the other
        /// tests use for set, press, choose and rclick.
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
            Company company = FreshDatabase.Make("sbo_test_qc_tptbprel", "QualityControl.TestProtocolTemplate");
            // Eight hex characters from a new Guid make the card code, the template code and the
            // form uid different on every run.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var rs = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            // The partner is inserted straight into OCRD so that the relations screen can look up
            // its name, Acme Labs.
            rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('C" + id + "', 'Acme Labs')");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Loads the template form's XML with its uid replaced by TPT plus the id, so that the
            // next line can find the form under that uid.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml"))
                .Replace("uid=\"DORBEFEN_TestTempl\"", "uid=\"TPT" + id + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("TPT" + id);
            // In add mode the header fields are set through the data source rather than typed;
            // Code, Name and the template code all get T plus the id.
            form.Mode = Gui.BoFormMode.fm_ADD_MODE;
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTPT");
            header.SetValue("Code", 0, "T" + id);
            header.SetValue("Name", 0, "T" + id);
            header.SetValue("U_TemplateCode", 0, "T" + id);
            Gui.DBDataSource properties = form.DataSources.DBDataSources.Item("@DORBEFEN_TPT1");
            // A record is inserted only when the data source is empty, so the values below always
            // land on record 0.
            if (properties.Size == 0)
                properties.InsertRecord(0);
            properties.SetValue("U_PrpCode", 0, "PH");
            // LineNum 7 differs from the row position 1, which lets the last assertion tell which
            // of the two is stored as the partner's base line.
            properties.SetValue("U_LineNum", 0, "7");
            ((Gui.Matrix)form.Items.Item("tptPrpMtx").Specific).LoadFromDataSource();

            // The user's right-click on the first property row offers the relations entry, which the user clicks.
            const string entry = "DORBEFEN_BusinessPartnerRel|DORBEFEN_TestTempl|1";
            // The handler below sets this if the entry exists on the form's menu during the
            // right-click's before action.
            bool offered = false;
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Lets the event go on to the other handlers.
                bubble = true;
                // Only the before action of this form's right-click is checked; right-clicks on
                // other forms are ignored.
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    offered = form.Menu.Exists(entry);
            };
            // Right-clicks row 1 of the property code column.
            Run(application, "rclick", form.UniqueID, "tptPrpMtx", "prpCodCol", "1");
            Assert.True(offered);
            // Raises the menu event twice, first as the before action and then as the after
            // action. MenuEvent is built through its non-public constructor, and its properties
            // are set by reflection.
            foreach (bool before in new[] { true, false })
            {
                var click = (Gui.MenuEvent)Activator.CreateInstance(typeof(Gui.MenuEvent), true);
                typeof(Gui.MenuEvent).GetProperty("MenuUID").SetValue(click, entry);
                typeof(Gui.MenuEvent).GetProperty("BeforeAction").SetValue(click, before);
                typeof(Gui.Application).GetMethod("RaiseMenuEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { click });
            }
            // After the click, the template form holds a relations model under the key "manager"
            // and the relations form's uid in the ChildFrmID user data source.
            var model = FormDataHolder.GetResource(form.UniqueID, "manager") as IBusinessPartnerRelationsModel;
            Assert.NotNull(model);
            Gui.Form relations = application.Forms.Item(form.DataSources.UserDataSources.Item("ChildFrmID").Value);

            // The partner picked on the line's first row (as the relations screen's card code list passes it).
            model.UpdateBusinessPartnerRelation(0, new List<string> { "C" + id });
            // Row 0 of the relations screen's data table carries the picked card code and the
            // partner's name read from OCRD.
            Gui.DataTable lines = relations.DataSources.DataTables.Item("BusinessPartnerRels");
            Assert.Equal("C" + id, (string)lines.GetValue("U_CardCode", 0));
            Assert.Equal("Acme Labs", (string)lines.GetValue("CardName", 0));

            // Pressing item 1 on the relations screen copies its rows back into the template's
            // @DORBEFEN_TPT2.
            Run(application, "press", relations.UniqueID, "1");
            Gui.DBDataSource partners = form.DataSources.DBDataSources.Item("@DORBEFEN_TPT2");
            Assert.Equal("C" + id, partners.GetValue("U_CardCode", 0).Trim());
            // The base line is 7, the property line's U_LineNum, and not its row number 1.
            Assert.Equal("7", partners.GetValue("U_BaseLineNum", 0).Trim());
        }
    }
}
