// The operation property and resource property screens' item handlers: a word chosen in the words
// matrix's list becomes the word of the line it was chosen on.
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

namespace CylaLia.ProcessForce.Tests.Resources
{
    public class PropertyWordsChoiceTests
    {
        /// <summary>
        /// Opens the screen behind the given menu on a fresh database holding one word (key 10,
        /// code RED). It adds a line to the words matrix and chooses key 10 in that line's word
        /// column through the non-public Commands.Run. It returns the trimmed U_WordCode of the
        /// first row of the given line table. The company is disconnected even when a step throws.
        /// </summary>
        private static string ChooseWord(string database, string menu, string table, string propertyTables)
        {
            Company company = FreshDatabase.Make(database, propertyTables, "Wordbook");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OWRD\" (\"Code\", \"Name\", \"U_WordCode\") VALUES ('10', '10', 'RED')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
                ((Gui.Matrix)form.Items.Item("iprWrdMtx").Specific).AddRow(1, -1);
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "iprWrdMtx", "wrdCodCol", "1", "10" } });
                // The matrix's row 1 is row 0 of the line data source.
                return form.DataSources.DBDataSources.Item(table).GetValue("U_WordCode", 0).Trim();
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AWordChosenOnAnOperationPropertysLineBecomesItsWord()
        {
            Assert.Equal("RED", ChooseWord("sbo_test_resources_oprwrd", "DORBEFEN_16", "@DORBEFEN_PRO1", "OperationProperties"));
        }

        [Fact]
        public void AWordChosenOnAResourcePropertysLineBecomesItsWord()
        {
            Assert.Equal("RED", ChooseWord("sbo_test_resources_rprwrd", "DORBEFEN_17", "@DORBEFEN_PRR1", "ResourcesProperty"));
        }
    }
}
