using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool
{
    // The close check written from its caller: the pool screen's data handler (QualityControlTestPoolDataEventHandler.6),
    // which asks before a pool is closed (status CL) when this check gives 1 to 5, one message each.
    public partial class QualityControlTestPool
    {
        /// <summary>
        /// A new pool without a number takes the next pool number before it is added: the number its QC tests
        /// (U_QcPoolNo), its batch report and close check name it by, which its screen shows but does not let the
        /// user type (as a complaint takes its number).
        /// </summary>
        public override bool LoadToFormBeforeAdd(SAPbouiCOM.Form form)
        {
            if (U_QcTestPoolNo == 0)
            {
                var qm = new QueryManager();
                qm.CommandText = "SELECT MAX(\"U_QcTestPoolNo\") AS \"MaxNo\" FROM \"@DORBEFEN_OQCP\"";
                using (var rs = qm.Execute(Token))
                {
                    object max = rs.RecordCount == 0 ? null : rs.Fields.Item("MaxNo").Value;
                    U_QcTestPoolNo = (max == null || max is DBNull ? 0 : Convert.ToInt32(max)) + 1;
                }
            }
            return base.LoadToFormBeforeAdd(form);
        }

        /// <summary>
        /// Whether the pool's test status can close it. 0: yes; 5: the pool's test status is neither
        /// passed (PS) nor failed (FL); passed with fewer of its QC tests (U_QcPoolNo, the pool's
        /// number) passed than the acceptance number required: 1 while some of its tests are not
        /// closed (CL), else 2; failed with fewer of them failed than the rejection number required:
        /// 3 while some are not closed, else 4.
        /// </summary>
        // A judgement (no file gives the counting): a test counts by its own test status PS or FL,
        // against the pool's required numbers as they stand (U_AcReObligatory is not read).
        public int CheckIfTestStatusOfQCTestPoolIsCorrect()
        {
            bool passed = U_TestStatus == "PS";
            if (!passed && U_TestStatus != "FL")
                return 5;
            var qm = new QueryManager();
            qm.CommandText = "SELECT " +
                "SUM(CASE WHEN \"U_TestStatus\" = @testStatus THEN 1 ELSE 0 END) AS \"Counted\", " +
                "SUM(CASE WHEN IFNULL(\"U_Status\", '') <> @closed THEN 1 ELSE 0 END) AS \"NotClosed\" " +
                "FROM \"@DORBEFEN_OQCT\" WHERE \"U_QcPoolNo\" = @poolNo";
            qm.AddParameter("testStatus", U_TestStatus);
            qm.AddParameter("closed", "CL");
            qm.AddParameter("poolNo", U_QcTestPoolNo);
            int counted, notClosed;
            using (var rs = qm.Execute(string.Empty))
            {
                counted = Convert.ToInt32(rs.Fields.Item("Counted").Value is DBNull ? 0 : rs.Fields.Item("Counted").Value);
                notClosed = Convert.ToInt32(rs.Fields.Item("NotClosed").Value is DBNull ? 0 : rs.Fields.Item("NotClosed").Value);
            }
            if (counted >= (passed ? U_AcceptanceNumberReq : U_RejectionNumberReq))
                return 0;
            return (passed ? 1 : 3) + (notClosed > 0 ? 0 : 1);
        }
    }
}
