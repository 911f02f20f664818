using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The batch choose-from-list filter of the QC test and pool screens: with a transaction
    /// document, the batches that document moved of the item (and the item); without one, the item
    /// only.
    /// </summary>
    public class QualityControlBatchConditionsTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_qc_batch_conditions";

        [Fact]
        public void TheBatchesOfTheTransactionDocumentFilterTheBatchList()
        {
            FreshDatabase.Make(DatabaseName, "QualityControl.QualityControlTest");
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                // Goods receipt 801 brought in batches B-1 and B-3 of QCB, goods receipt 802 batch B-2.
                using (var insert = new NpgsqlCommand(@"
                    INSERT INTO ""OBTN"" (""AbsEntry"", ""ItemCode"", ""SysNumber"", ""DistNumber"") VALUES (1, 'QCB', 1, 'B-1'), (2, 'QCB', 2, 'B-2'), (3, 'QCB', 3, 'B-3');
                    INSERT INTO ""OITL"" (""LogEntry"", ""ItemCode"", ""DocEntry"", ""DocLine"", ""DocType"") VALUES (1, 'QCB', 801, 0, 59), (2, 'QCB', 802, 0, 59), (3, 'QCB', 801, 1, 59);
                    INSERT INTO ""ITL1"" (""LogEntry"", ""ItemCode"", ""SysNumber"", ""Quantity"") VALUES (1, 'QCB', 1, 5), (2, 'QCB', 2, 3), (3, 'QCB', 3, 1)", db))
                    insert.ExecuteNonQuery();
            }

            // The conditions are the client's objects: the stand-in client is attached.
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            CylaLia.Core.Connection.ConnectionHolder.Application = api.GetApplication();

            MethodInfo batchConditions = Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools")
                .GetMethod("GetBatchConditions", BindingFlags.Static | BindingFlags.NonPublic);
            System.Func<string, int, List<string>> filter = (transType, docEntry) =>
            {
                var conditions = (Conditions)batchConditions.Invoke(null, new object[] { "QCB", transType, docEntry });
                return Enumerable.Range(0, conditions.Count).Select(i => conditions.Item(i).Alias + "=" + conditions.Item(i).CondVal).ToList();
            };

            Assert.Equal(new List<string> { "BatchNum=B-1", "BatchNum=B-3", "ItemCode=QCB" }, filter("GR", 801));
            Assert.Equal(new List<string> { "BatchNum=B-2", "ItemCode=QCB" }, filter("GR", 802));
            Assert.Equal(new List<string> { "ItemCode=QCB" }, filter("PG", 801));
            Assert.Equal(new List<string> { "ItemCode=QCB" }, filter("", 0));
        }
    }
}
