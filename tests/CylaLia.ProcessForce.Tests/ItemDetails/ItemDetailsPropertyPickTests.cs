// The item details screen (DORBEFEN_ItemDetails): a property picked from a property line's list
// becomes the line's property, and its description the line's remarks (ItemDetailsEventHandler.OnChooseFromListAfter).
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
    /// Each step drives the UI API that SboGuiApi connects to, and the form XML is read from the
    /// test's output directory.
    /// </summary>
    public class ItemDetailsPropertyPickTests
    {
        [Fact]
        public void APickedPropertysDescriptionBecomesTheLinesRemarks()
        {
            // Builds the database that the Npgsql connection below opens by the same name. The row
            // inserted there has Code '1', and the last argument of the choose command picks a
            // record by that Code.
            FreshDatabase.Make("sbo_test_itemdetails_idtprp", "ItemDetails", "ItemProperty");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_itemdetails_idtprp"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OIPR"" (""Code"", ""Name"", ""U_PrpCode"", ""U_PrpDesc"") VALUES ('1', '1', 'COLOR', 'Colour of the casing')", db))
                    fill.ExecuteNonQuery();
            }
            // The application is put into ConnectionHolder before the UI assembly is loaded and
            // its handlers registered, so the choose below reaches the screen's handler.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Rewriting the uid loads the shipped form under its own unique id, IDTPRP, which is
            // then looked up by that id.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/ItemDetails/DORBEFEN_ItemDetailsForm.xml"))
                .Replace("uid=\"DORBEFEN_ItemDetails\"", "uid=\"IDTPRP\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("IDTPRP");
            form.Mode = Gui.BoFormMode.fm_ADD_MODE;
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT4");
            // Clearing the lines and inserting a record at 0 leaves one empty property line, which
            // LoadFromDataSource shows as matrix row 1, the row the choose targets.
            lines.Clear();
            lines.InsertRecord(0);
            var matrix = (Gui.Matrix)form.Items.Item("idtPrpMtx").Specific;
            matrix.LoadFromDataSource();

            // Run is a non-public static method of the UI library's Commands type, reached by
            // reflection. The "choose" command takes form, matrix, column, row and picked Code,
            // and plays a pick from the property column's list.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "idtPrpMtx", "prpCodCol", "1", "1" } });

            // The remarks must already be in the data source without a flush. The code is checked
            // only after FlushToDataSource copies the matrix cell back. Trim drops padding on the
            // stored values.
            Assert.Equal("Colour of the casing", lines.GetValue("U_Remarks", 0).Trim());
            matrix.FlushToDataSource();
            Assert.Equal("COLOR", lines.GetValue("U_PrpCode", 0).Trim());
        }
    }
}
