using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.Tests.API;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The upgrade action RepairComplaintsDocNoField (3.30532), run as the setup framework runs it: a
    /// complaint of an earlier version holding its goods receipt PO's number in U_DocNo gets the
    /// document's DocEntry, which the complaint screen now keeps there; a purchase order complaint
    /// whose number names no purchase order keeps it.
    /// </summary>
    public class RepairComplaintsDocNoFieldActionTests
    {
        private static string Add(string transType, string docNo)
        {
            var complaint = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint) as IComplaint;
            complaint.U_TransType = transType;
            complaint.U_DocNo = docNo;
            Assert.True(complaint.Add() == 0, complaint.ErrorDescription);
            return QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OCPL", "DocEntry", "U_TransType", transType);
        }

        [Fact]
        public void AComplaintsDocumentNumberBecomesItsDocEntry()
        {
            FreshDatabase.Make("sbo_test_database_repair", "QualityControl.Complaint", "ManufacturingOrder");
            using (var rs = new CTRecordset(string.Empty))
                rs.DoQuery("INSERT INTO \"OPDN\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (7, 1007, 'V1')");
            string goodsReceipt = Add("PG", "1007");
            string purchaseOrder = Add("PP", "1007");

            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.RepairComplaintsDocNoField", true);
            var action = (SetupCustomAction)Activator.CreateInstance(type, true);
            Assert.True(action.Run(null).Success);

            Assert.Equal("7", QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OCPL", "U_DocNo", "DocEntry", goodsReceipt));
            Assert.Equal("1007", QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OCPL", "U_DocNo", "DocEntry", purchaseOrder));
        }
    }
}
