// The quality control test pool screen with parameters from its quality plan: the goods receipt PO picked as
// the pool's transaction document lists its batches, and the batch picked gives the lot size whose plan line
// sets the pool's letter code, number of samples and acceptance and rejection numbers required.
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Seeds one quality plan, one goods receipt PO with two batches on its single line, then
    /// checks which plan line the picked batch selects on the pool.
    /// </summary>
    public class QualityControlTestPoolQualityPlanTests
    {
        [Fact]
        public void ThePickedBatchsQuantityTakesItsQualityPlanLine()
        {
            // The returned company is used for the seeding queries and for the disconnect in the
            // finally block, so the connection closes even when an assertion fails.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qcpplan", "QualityControlTestPool", "QualityControl.QualityPlan");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OQPL\" (\"Code\", \"Name\", \"U_AcReObligatory\") VALUES ('QP', 'QP', 'Y')");
                // Plan QP has two lines with a gap between them: letter C covers quantities 2 to
                // 15, letter F covers 51 to 65.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_QPL1\" (\"Code\", \"LineId\", \"U_LetterCode\", \"U_QuantityFrom\", \"U_QuantityTo\", \"U_NumberOfSamples\", \"U_AcceptanceNumber\", \"U_RejectionNumber\") " +
                    "VALUES ('QP', 1, 'C', 2, 15, 5, 0, 1), ('QP', 2, 'F', 51, 65, 20, 1, 2)");
                // The receipt takes the lowest numbering series of object 20 from NNM1, so the row
                // carries a series that exists in this database.
                rs.DoQuery("INSERT INTO \"OPDN\" (\"DocEntry\", \"DocNum\", \"Series\", \"CardCode\") SELECT 7, 7, MIN(\"Series\"), 'V1' FROM \"NNM1\" WHERE \"ObjectCode\" = '20'");
                rs.DoQuery("INSERT INTO \"PDN1\" (\"DocEntry\", \"LineNum\", \"ItemCode\") VALUES (7, 0, 'PART')");
                rs.DoQuery("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'PART', 1, 'B1'), (2, 'PART', 2, 'B2')");
                rs.DoQuery("INSERT INTO \"OITL\" (\"LogEntry\", \"ItemCode\", \"DocEntry\", \"DocLine\", \"DocType\", \"DocQty\") VALUES (1, 'PART', 7, 0, 20, 70)");
                // The 70 units split into 60 for batch B1 and 10 for B2, so B1's 60 lies in line
                // F's 51 to 65 and B2's 10 in line C's 2 to 15.
                rs.DoQuery("INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\", \"Quantity\") VALUES (1, 'PART', 1, 60), (1, 'PART', 2, 10)");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // The non-public static Commands.Run in the assembly holding Gui.Application
                // drives the screen by a command name and a list of arguments that starts with the
                // form's unique ID.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
                Gui.DBDataSource pool = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCP");
                pool.SetValue("U_ItemCode", 0, "PART");
                pool.SetValue("U_TransType", 0, "PG");
                pool.SetValue("U_BpCode", 0, "V1");
                pool.SetValue("U_RefersTo", 0, "B");
                pool.SetValue("U_ParamsFromQPlan", 0, "Y");
                pool.SetValue("U_QualityPlanCode", 0, "QP");
                // Picks receipt 7 by its DocEntry through the transaction document box's list.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MnfDcNTbx", "7" } });
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "MnfBtchCmb", "B1" } });

                Assert.Equal("7", pool.GetValue("U_MnfOrder", 0).Trim());
                Assert.Equal("B1", pool.GetValue("U_BatchNumber", 0).Trim());
                Assert.Equal("F", pool.GetValue("U_LetterCode", 0).Trim());
                Assert.Equal(20.0, double.Parse(pool.GetValue("U_NumberOfSamples", 0)));
                Assert.Equal(1.0, double.Parse(pool.GetValue("U_AcceptanceNumberReq", 0)));
                Assert.Equal(2.0, double.Parse(pool.GetValue("U_RejectionNumberReq", 0)));
                // The plan header's U_AcReObligatory flag is carried onto the pool too.
                Assert.Equal("Y", pool.GetValue("U_AcReObligatory", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
