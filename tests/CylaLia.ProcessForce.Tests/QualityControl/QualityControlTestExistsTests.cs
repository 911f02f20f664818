using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test tools' look-up that the transaction screens' context menus ask before they offer
    /// to open a document's QC tests: a test of the item made for the document under its
    /// transaction type, or (for a serial number) a test that holds the serial number.
    /// </summary>
    public class QualityControlTestExistsTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_qc_exists";

        [Fact]
        public void ATestIsFoundForItsDocumentTypeAndForItsSerialNumber()
        {
            FreshDatabase.Make(DatabaseName, "QualityControl.QualityControlTest");
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                // A test of item A100 for goods receipt PO 5, and one for goods receipt 6 that holds
                // serial number 77.
                using (var reset = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_QCT3""; DELETE FROM ""@DORBEFEN_OQCT"";
                    INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_TransType"", ""U_MnfOrder"") VALUES (1, 101, 'A100', 'PG', 5), (2, 102, 'A100', 'GR', 6);
                    INSERT INTO ""@DORBEFEN_QCT3"" (""DocEntry"", ""LineId"", ""U_SysNumber"") VALUES (2, 1, 77)", db))
                    reset.ExecuteNonQuery();
            }

            MethodInfo lookUp = Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools")
                .GetMethod("QCTestExistsForTransactionType", BindingFlags.Static | BindingFlags.NonPublic);
            Func<string, int, string, int, bool> has = (item, entry, type, serial) => (bool)lookUp.Invoke(null, new object[] { item, entry, type, serial });

            Assert.True(has("A100", 5, "PG", 0));
            Assert.False(has("A100", 5, "GR", 0));
            Assert.False(has("A200", 5, "PG", 0));
            Assert.True(has("A100", 0, "", 77));
            Assert.False(has("A100", 0, "", 78));
        }
    }
}
