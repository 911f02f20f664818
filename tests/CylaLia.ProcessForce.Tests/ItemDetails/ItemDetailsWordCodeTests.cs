// The item details screen (DORBEFEN_ItemDetails): the word code list of a property line offers only the
// words of that line's property (the item property's word lines); a word chosen from it becomes the
// line's word code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// One test loads the form as IDTWRD, gives its only property line the property COLOR, and
    /// picks from the word list twice: once a word outside COLOR, once a word of it.
    /// </summary>
    public class ItemDetailsWordCodeTests
    {
        [Fact]
        public void ThePropertyLinesWordListOffersTheWordsOfItsProperty()
        {
            // Makes the database that the Npgsql connection opens by the same name, with item
            // details, item property and wordbook tables.
            FreshDatabase.Make("sbo_test_itemdetails_idtwrd", "ItemDetails", "ItemProperty", "Wordbook");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_itemdetails_idtwrd"))
            {
                db.Open();
                // Property COLOR (Code 1) has one word line, RED. The wordbook holds RED as Code
                // 10 and BLUE as Code 11, so BLUE exists but is not a word of COLOR.
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OIPR"" (""Code"", ""Name"", ""U_PrpCode"") VALUES ('1', '1', 'COLOR');
                    INSERT INTO ""@DORBEFEN_IPR1"" (""Code"", ""LineId"", ""U_WordCode"") VALUES ('1', 1, 'RED');
                    INSERT INTO ""@DORBEFEN_OWRD"" (""Code"", ""Name"", ""U_WordCode"") VALUES ('10', '10', 'RED'), ('11', '11', 'BLUE')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml"))
                .Replace("uid=\"DORBEFEN_ItemDetails\"", "uid=\"IDTWRD\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("IDTWRD");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT4");
            lines.Clear();
            lines.InsertRecord(0);
            // The property line carries COLOR in its data source before the matrix loads it as row
            // 1.
            lines.SetValue("U_PrpCode", 0, "COLOR");
            var matrix = (Gui.Matrix)form.Items.Item("idtPrpMtx").Specific;
            matrix.LoadFromDataSource();

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Choosing Code 11 (BLUE), a word not offered for COLOR, must leave the word code
            // empty after the flush.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "idtPrpMtx", "prpWrCCol", "1", "11" } });
            matrix.FlushToDataSource();
            Assert.Equal("", lines.GetValue("U_WordCode", 0).Trim());

            // Choosing Code 10 (RED), a word of COLOR, sets the line's word code to RED.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "idtPrpMtx", "prpWrCCol", "1", "10" } });
            matrix.FlushToDataSource();
            Assert.Equal("RED", lines.GetValue("U_WordCode", 0).Trim());
        }
    }
}
