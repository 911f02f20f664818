using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using CylaLia.ProcessForce.Tests.API;
using CylaLia.ProcessForce.Tools.BatchTraceability;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// The batch traceability PERT's data: a batch issued into a manufacturing order and a batch
    /// received from that order become two chart nodes, the received one with the issued one as
    /// its predecessor; a batch issued into another order that received nothing stays out.
    /// </summary>
    public class BatchTraceabilityDataRetrieverTests
    {
        [Fact]
        public void BatchIssuedIntoAnOrderPrecedesTheBatchReceivedFromIt()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_gantt_btr", new[] { "IGE1", "IGN1", "OBTN" }, "ItemDetails");
            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();

            int key = new Random().Next(100000, 100000000);
            string raw = "BTR" + key, made = "BTM" + key;
            const string order = "DORBEFEN_ManufacOrd";
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"InvntryUom\", \"PrcrmntMtd\", \"ManBtchNum\") VALUES (@p0, 'Flour', 'kg', 'B', 'Y'), (@p1, 'Bread', 'pcs', 'M', 'Y')", raw, made);
            Sql("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\", \"Status\") VALUES (@p0, @p1, 1, 'F-1', '0'), (@p0 + 1, @p1, 2, 'F-2', '0'), (@p0 + 2, @p2, 1, 'B-1', '0')", key, raw, made);
            // Flour F-1 (4 kg) issued into order key; bread B-1 (10 pcs) received from it.
            Move("IGE1", 60, key, key, order, raw, 1, -4);
            Move("IGN1", 59, key + 1, key, order, made, 1, 10);
            // Flour F-2 issued into another order, which received nothing.
            Move("IGE1", 60, key + 2, key + 1, order, raw, 2, -3);

            var retriever = new BatchTraceabilityDataRetriever(string.Empty, raw, "1");
            retriever.Retrieve();
            var data = retriever.GetData();

            Assert.Equal(2, data.Length);
            var flour = data.Single(d => d.ItemCode == raw);
            var bread = data.Single(d => d.ItemCode == made);
            Assert.Equal(raw + "1", flour.Id);
            Assert.True(flour.IsSelected);
            Assert.Empty(flour.PredecessorId);
            Assert.Equal(4, flour.Quantity);
            Assert.Equal("kg", flour.UoM);
            Assert.Equal("F-1", flour.SupplierBatch);
            Assert.False(bread.IsSelected);
            Assert.Equal(new[] { raw + "1" }, bread.PredecessorId);
            Assert.Equal(10, bread.Quantity);
            Assert.Equal("Bread", bread.ItemName);
            Assert.Equal("B-1", bread.SupplierBatch);
        }

        [Fact]
        public void NodeKeepsItsFullNameThroughTheChartXml()
        {
            const string name = "Wholemeal rye flour, stone ground";
            var sent = new PertDataCollection { Data = new[] { new PertData("F1", "F", name, 4, "kg", "B", "F-1", "", "", "0", "", "") } };
            var loaded = PertDataCollection.Deserialize(PertDataCollection.Serialize(sent));
            Assert.Contains("<ItemName>" + name + "</ItemName>", PertDataCollection.Serialize(loaded));
            Assert.Equal(name.Substring(0, 20) + "...", loaded.Data[0].ItemName);
        }

        // One document line naming the order (U_BaseType/U_BaseEntry) and its inventory log entry
        // moving the batch's quantity.
        static void Move(string lines, int docType, int docEntry, int orderEntry, string order, string itemCode, int sysNumber, double quantity)
        {
            Sql("INSERT INTO \"" + lines + "\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"U_BaseType\", \"U_BaseEntry\") VALUES (@p0, 0, @p1, @p2, @p3)", docEntry, itemCode, order, orderEntry);
            Sql("INSERT INTO \"OITL\" (\"LogEntry\", \"ItemCode\", \"DocEntry\", \"DocLine\", \"DocType\") VALUES (@p0, @p1, @p2, 0, @p3)", docEntry, itemCode, docEntry, docType);
            Sql("INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\", \"Quantity\") VALUES (@p0, @p1, @p2, @p3)", docEntry, itemCode, sysNumber, quantity);
        }

        static void Sql(string sql, params object[] values)
        {
            using (var rs = new CTRecordset(string.Empty))
            {
                rs.DoQuery(sql, values);
            }
        }
    }
}
