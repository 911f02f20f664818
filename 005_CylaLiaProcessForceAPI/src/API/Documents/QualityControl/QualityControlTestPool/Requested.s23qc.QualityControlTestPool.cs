using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Generators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool
{
    // Written from its callers: the pool screen's item handler (QualityControlTestPoolEventHandler.5, .6),
    // which calls it when a transaction type, batch or lot is chosen and shows the pool again.
    public partial class QualityControlTestPool
    {
        /// <summary>
        /// When the pool takes its parameters from its quality plan (U_ParamsFromQPlan, U_QualityPlanCode,
        /// 001's DORBEFEN_OQPL with its lines DORBEFEN_QPL1): the plan line whose quantity range holds the
        /// lot size gives the letter code, the number of samples and the acceptance and rejection numbers
        /// required, the plan whether they are obligatory; with no such line they are emptied.
        /// </summary>
        // A judgement (no file gives the lot size): the quantity of the pool's item that its transaction
        // document moved, as the inventory transaction log records it (as the batch and lot lists are read,
        // QualityControlTools.GetBatchLotSerialData), of the chosen batch (U_RefersTo B) or lot (L) only;
        // a document outside that log (manufacturing order, pick receipt) moved none.
        public void CalculateParametersFromQualityPlan()
        {
            if (U_ParamsFromQPlan != YesNoType.Yes || string.IsNullOrEmpty(U_QualityPlanCode))
                return;
            double quantity = GetTransactionQuantity();
            var qm = new QueryManager();
            qm.CommandText = "SELECT H.\"U_AcReObligatory\", L.\"U_LetterCode\", L.\"U_NumberOfSamples\", " +
                "L.\"U_AcceptanceNumber\", L.\"U_RejectionNumber\" FROM \"@DORBEFEN_OQPL\" H " +
                "LEFT JOIN \"@DORBEFEN_QPL1\" L ON L.\"Code\" = H.\"Code\" AND L.\"U_QuantityFrom\" <= @qty AND L.\"U_QuantityTo\" >= @qty " +
                "WHERE H.\"Code\" = @plan ORDER BY L.\"U_QuantityFrom\"";
            qm.AddParameter("qty", quantity);
            qm.AddParameter("plan", U_QualityPlanCode);
            using (var rs = qm.Execute(Token))
            {
                if (rs.RecordCount == 0)
                    return;
                U_AcReObligatory = Convert.ToString(rs.Fields.Item(0).Value);
                U_LetterCode = Convert.ToString(rs.Fields.Item(1).Value);
                U_NumberOfSamples = ToInt(rs.Fields.Item(2).Value);
                U_AcceptanceNumberReq = ToInt(rs.Fields.Item(3).Value);
                U_RejectionNumberReq = ToInt(rs.Fields.Item(4).Value);
            }
        }

        private static int ToInt(object value)
        {
            return value is DBNull || value == null ? 0 : Convert.ToInt32(value);
        }

        private double GetTransactionQuantity()
        {
            if (!int.TryParse(QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(U_TransType).DocumentType, out int docType))
                return 0;
            string part = U_RefersTo == "B" && !string.IsNullOrEmpty(U_BatchNumber) ? "B.\"DistNumber\" = @part"
                : U_RefersTo == "L" && !string.IsNullOrEmpty(U_LotNumber) ? "B.\"LotNumber\" = @part" : null;
            var qm = new QueryManager();
            qm.CommandText = part == null
                ? "SELECT SUM(ABS(L.\"DocQty\")) FROM \"OITL\" L WHERE L.\"DocType\" = @docType AND L.\"DocEntry\" = @docEntry AND L.\"ItemCode\" = @itemCode"
                : "SELECT SUM(ABS(I.\"Quantity\")) FROM \"OITL\" L JOIN \"ITL1\" I ON I.\"LogEntry\" = L.\"LogEntry\" " +
                  "JOIN \"OBTN\" B ON B.\"ItemCode\" = I.\"ItemCode\" AND B.\"SysNumber\" = I.\"SysNumber\" " +
                  "WHERE L.\"DocType\" = @docType AND L.\"DocEntry\" = @docEntry AND L.\"ItemCode\" = @itemCode AND " + part;
            qm.AddParameter("docType", docType);
            qm.AddParameter("docEntry", U_MnfOrder);
            qm.AddParameter("itemCode", U_ItemCode ?? string.Empty);
            if (part != null)
                qm.AddParameter("part", U_RefersTo == "B" ? U_BatchNumber : U_LotNumber);
            using (var rs = qm.Execute(Token))
            {
                object value = rs.Fields.Item(0).Value;
                return value is DBNull || value == null ? 0 : Convert.ToDouble(value);
            }
        }
    }
}
