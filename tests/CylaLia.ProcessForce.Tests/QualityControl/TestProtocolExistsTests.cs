using System;
using System.Reflection;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test tools' question that the complaint's context menu (and the transaction screens)
    /// ask before they open the test protocol selector: does a test protocol of the item apply to
    /// the transaction (its transaction column set) for the business partner (or for any)?
    /// </summary>
    public class TestProtocolExistsTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_qc_protocol_exists";

        [Fact]
        public void AProtocolAppliesToItsItemTransactionAndPartner()
        {
            FreshDatabase.Make(DatabaseName, "QualityControl.TestProtocol");
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                // A100: complaints, any partner; A200: complaints, partner V1 only; A300: not for
                // complaints; A500: complaints, revision R1 (the complaint asks for any revision).
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_TestPrclCode"", ""U_ItemCode"", ""U_TrsCpl"", ""U_TrsPurGdsRcptPoBp"", ""U_RevCode"") VALUES
                    ('1', '1', 'P1', 'A100', 'Y', NULL, NULL), ('2', '2', 'P2', 'A200', 'Y', 'V1', NULL), ('3', '3', 'P3', 'A300', 'N', NULL, NULL), ('4', '4', 'P4', 'A500', 'Y', NULL, 'R1')", db))
                    insert.ExecuteNonQuery();
            }

            MethodInfo exists = Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools")
                .GetMethod("TestProtocolExists", BindingFlags.Static | BindingFlags.NonPublic, null,
                    new[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) }, null);
            Func<string, string, bool> forComplaint = (item, partner) =>
                (bool)exists.Invoke(null, new object[] { item, "", "", "U_TrsCpl", "U_TrsPurGdsRcptPoBp", partner, false });

            Assert.True(forComplaint("A100", "C9"));
            Assert.True(forComplaint("A200", "V1"));
            Assert.False(forComplaint("A200", "C9"));
            Assert.False(forComplaint("A300", "C9"));
            Assert.False(forComplaint("A400", "C9"));
            Assert.True(forComplaint("A500", "C9"));
        }
    }
}
