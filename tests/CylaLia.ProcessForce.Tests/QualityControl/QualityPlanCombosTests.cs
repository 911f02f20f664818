/*
 * Loads the quality plan screen and compares the valid values of its severity combo and its lines
 * matrix's CodeLetter column with those that the database's user field definitions hold for the
 * same fields. ValidValues reads the expected side straight from CUFD and UFD1 of the database
 * made for this test, so both sides are joined in the same format.
 */
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The quality plan screen (menu DORBEFEN_OQPL) on a database of its own with 001's quality plan object: its
    /// severity combo and its lines' code letter column offer the valid values 001 gives those fields.
    /// </summary>
    public class QualityPlanCombosTests
    {
        /// <summary>
        /// One name shared by FreshDatabase.Make and the connection in ValidValues, so the expected
        /// values come from the database the test creates.
        /// </summary>
        const string Database = "sbo_test_qpl_combos";

        static string ValidValues(string table, string field)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                // CUFD finds the field by table and alias, and UFD1 holds its values; values A and
                // B at IndexID 0 and 1 give "A,B".
                using (var read = new NpgsqlCommand("SELECT string_agg(T1.\"FldValue\", ',' ORDER BY T1.\"IndexID\") FROM \"CUFD\" T0 JOIN \"UFD1\" T1 " +
                    "ON T1.\"TableID\" = T0.\"TableID\" AND T1.\"FieldID\" = T0.\"FieldID\" WHERE T0.\"TableID\" = @t AND T0.\"AliasID\" = @f", db))
                {
                    read.Parameters.AddWithValue("t", table);
                    read.Parameters.AddWithValue("f", field);
                    return (string)read.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void TheCombosOfferTheValuesOf001()
        {
            FreshDatabase.Make(Database, "QualityControl.QualityPlan");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQPL").LoadForm();

            var severity = ((Gui.ComboBox)form.Items.Item("InsSevCmb").Specific).ValidValues;
            var letters = ((Gui.Matrix)form.Items.Item("QPLinesMtx").Specific).Columns.Item("CodeLetter").ValidValues;
            // Both sides are joined with "," in their own order, so the combo has to offer the
            // same values in the same order.
            Assert.Equal(ValidValues("@DORBEFEN_OQPL", "SeverityType"), string.Join(",", severity.Cast<Gui.ValidValue>().Select(v => v.Value)));
            Assert.Equal(ValidValues("@DORBEFEN_QPL1", "LetterCode"), string.Join(",", letters.Cast<Gui.ValidValue>().Select(v => v.Value)));
        }
    }
}
