using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using AdditionalBatchDetailsBean = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.API.Generators
{
    /// <summary>
    /// Written from its callers (the documents' add, the restore menu entry): the additional batch details
    /// (@DORBEFEN_OABT) of the client's batches (OBTN). A judgement: a batch's record holds its item, system
    /// and batch number, supplier's (MnfSerial) and lot number as the client keeps them; its status and
    /// dates are left as the record's screen gives them.
    /// </summary>
    public static class AdditionalBatchDetailsGenerator
    {
        /// <summary>Every batch without additional batch details gets them; the errors of the adds are in the result.</summary>
        public static Result RestoreBatchDetails(string token)
        {
            var result = new Result();
            var batches = new List<Tuple<string, int>>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"ItemCode\", T0.\"SysNumber\" FROM \"OBTN\" T0 WHERE NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OABT\" T1 "
                    + "WHERE T1.\"U_ItemCode\" = T0.\"ItemCode\" AND T1.\"U_SysNumber\" = T0.\"SysNumber\") ORDER BY T0.\"AbsEntry\"");
                for (; !rs.EoF; rs.MoveNext())
                    batches.Add(Tuple.Create(Convert.ToString(rs.Fields.Item("ItemCode").Value), Convert.ToInt32(rs.Fields.Item("SysNumber").Value)));
            }
            foreach (var batch in batches)
            {
                var details = new AdditionalBatchDetailsBean(token);
                if (Fill(token, details, batch.Item1, batch.Item2) && details.Add() != 0)
                    result.Register(details.ErrorDescription);
            }
            return result;
        }

        /// <summary>RestoreBatchDetails, its outcome on the status bar.</summary>
        public static void RestoreBatchDetailsUI()
        {
            Result result = RestoreBatchDetails(string.Empty);
            if (result.Success)
                ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            else
                ExceptionHandler.RegisterErrorAndDisplay(result, true);
        }

        /// <summary>The batch's additional batch details take the client's batch data (made when missing).</summary>
        public static void SynchronizeSAPToPF(string token, string itemCode, string batch)
        {
            int sysNumber = QueryManager.ExecuteSimpleQuery<int>(token, "OBTN", "SysNumber", new[] { "ItemCode", "DistNumber" }, itemCode, batch);
            string code = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OABT", "Code", new[] { "U_ItemCode", "U_SysNumber" }, itemCode, sysNumber);
            var details = new AdditionalBatchDetailsBean(token);
            if (!string.IsNullOrEmpty(code) && details.GetByKey(code) != 0)
                return;
            if (Fill(token, details, itemCode, sysNumber))
            {
                if (string.IsNullOrEmpty(code))
                    details.Add();
                else
                    details.Update();
            }
        }

        private static bool Fill(string token, AdditionalBatchDetailsBean details, string itemCode, int sysNumber)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"DistNumber\", \"MnfSerial\", \"LotNumber\" FROM \"OBTN\" WHERE \"ItemCode\" = @p0 AND \"SysNumber\" = @p1", itemCode, sysNumber);
                if (rs.EoF)
                    return false;
                details.U_ItemCode = itemCode;
                details.U_SysNumber = sysNumber;
                details.U_DistNumber = Convert.ToString(rs.Fields.Item("DistNumber").Value);
                details.U_SupNumber = Convert.ToString(rs.Fields.Item("MnfSerial").Value);
                details.U_LotNumber = Convert.ToString(rs.Fields.Item("LotNumber").Value);
                return true;
            }
        }
    }
}
