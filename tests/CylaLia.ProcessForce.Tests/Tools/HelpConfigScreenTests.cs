// The help configurator screen (menu DORBEFEN_65), opened behind the licence check: a row's item
// list, opened once the row has a form type, lists the items of that form type's form XML in the
// data selector, and the item picked there becomes the row's item; a row saved there is stored in
// @DORBEFEN_OHCF and shown when the screen, closed by its cancel button, opens again.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Tools
{
    public class HelpConfigScreenTests
    {
        /// <summary>
        /// Runs a client command by reflection, passing the application, the verb and its arguments
        /// as a list. The verbs here are cell (form, matrix, column, row, value), choose (form,
        /// matrix, column, row and one more argument) and press (form, item, optionally a row).
        /// Matrix row "1" corresponds to index 0 of the table behind it.
        /// </summary>
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void TheItemListOfARowListsTheItemsOfItsFormTypeAndThePickedOneBecomesTheRowsItem()
        {
            Company company = FreshDatabase.Make("sbo_test_tools_helpcfg", "HelpConfig");
            // The database comes from FreshDatabase.Make, and finally disconnects the company even
            // when an assert fails.
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_65").LoadForm();

                // Sets the form type of matrix row 1, which is helpCfgDt row 0, to this screen's
                // own form type.
                Act(application, "cell", form.UniqueID, "hlpFlsMtx", "frmTypCol", "1", "DORBEFEN_HelpConfig");
                Act(application, "choose", form.UniqueID, "hlpFlsMtx", "itmUIdCol", "1", "hlpFlsMtx");

                // The last DORBEFEN_DataSelector in the client's form list is taken, in case
                // others are open.
                Gui.Form selector = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i))
                    .Last(f => f.TypeEx == "DORBEFEN_DataSelector");
                Gui.DataTable listed = selector.DataSources.DataTables.Item("dataTable");
                // The eight uids listed for this form type; hlpFlsMtx sits at index 4.
                Assert.Equal(new[] { "1", "2", "saveBtn", "infoLbl", "hlpFlsMtx", "cancelBtn", "expCsvBtn", "impCsvBtn" },
                    Enumerable.Range(0, listed.Rows.Count).Select(r => (string)listed.GetValue("itmUidCol", r)));

                // Grid row 4 is the index of hlpFlsMtx in the list above, and selectBtn then
                // returns that item to the row.
                Act(application, "press", selector.UniqueID, "grid", "4");
                Act(application, "press", selector.UniqueID, "selectBtn");

                // Table row 0, which backs matrix row 1, now holds the picked uid.
                Assert.Equal("hlpFlsMtx", form.DataSources.DataTables.Item("helpCfgDt").GetValue("itmUIdCol", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ARowSavedOnTheScreenIsStoredAndShownWhenTheScreenOpensAgain()
        {
            Company company = FreshDatabase.Make("sbo_test_tools_save", "HelpConfig");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_65").LoadForm();

                Act(application, "cell", form.UniqueID, "hlpFlsMtx", "frmTypCol", "1", "DORBEFEN_HelpConfig");
                // The row's item as the data selector writes it (the test above follows that path).
                form.DataSources.DataTables.Item("helpCfgDt").SetValue("itmUIdCol", 0, "hlpFlsMtx");
                ((Gui.Matrix)form.Items.Item("hlpFlsMtx").Specific).LoadFromDataSource();
                // The help file path goes into the same row through its matrix cell.
                Act(application, "cell", form.UniqueID, "hlpFlsMtx", "hlpFPhCol", "1", "/help/config.pdf");
                Act(application, "press", form.UniqueID, "saveBtn");

                Recordset rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The saved row is looked up by the form type and item uid given above.
                rs.DoQuery("SELECT \"U_HelpFilePath\" FROM \"@DORBEFEN_OHCF\" WHERE \"U_FormType\" = 'DORBEFEN_HelpConfig' AND \"U_ItemUniqueId\" = 'hlpFlsMtx'");
                // The fresh database held no rows before, so the save stored exactly one for this
                // pair.
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("/help/config.pdf", rs.Fields.Item("U_HelpFilePath").Value);

                // The screen's cancel button closes it.
                Act(application, "press", form.UniqueID, "cancelBtn");
                // After cancel, no form in the client has the screen's uid.
                Assert.DoesNotContain(Enumerable.Range(0, application.Forms.Count), i => application.Forms.Item(i).UniqueID == form.UniqueID);
                // A fresh dispatch gives a new form whose helpCfgDt shows the stored row at index
                // 0.
                Gui.DataTable shown = FormDispatcher.Dispatch("DORBEFEN_65").LoadForm().DataSources.DataTables.Item("helpCfgDt");
                Assert.Equal("hlpFlsMtx", shown.GetValue("itmUIdCol", 0));
                Assert.Equal("/help/config.pdf", shown.GetValue("hlpFPhCol", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
