/*
 * Saves the scheduled manufacturing orders that are marked Create, inside one optional
 * transaction. New orders (DocEntry 0) are added with a parent link filled in, and existing orders
 * are updated. Any failure throws, rolls back and becomes a single error in the returned Result.
 * After the loop, MRP-sourced runs pass the created recommendation row numbers to the validator.
 * The finally block copies keys back onto the added orders, closes the progress bar and, on
 * success, refreshes the open order forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.Validators;
using BoWfTransOpt = SAPbobsCOM.BoWfTransOpt;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    internal partial class ScheduleResultModel
    {
        /// <summary>
        /// When inTransaction is false, this method never starts, commits or rolls back a
        /// transaction.
        /// </summary>
        internal Result Add(out List<int> createdDocEntryCopy, bool inTransaction = true)
        {
            var success = false;
            CreatedMrpReferences = new List<int>();
            var createdDocEntry = new List<IManufacturingOrder>();
            var result = new Result();
            // Only new orders set this item code, so an update failure is prefixed with the last
            // new order's item code, or with nothing.
            var curDocumentGen = string.Empty;
            // The bar length is the number of orders flagged Create, so it matches the loop below.
            var pb = new ProgressBarManager(ConnectionHolder.Application, "Saving", Results.Results.Count(k => ((ManufacturingOrder) k).Create));
            var comp = ConnectionHolder.GetCompany();
            try
            {
                if (inTransaction)
                    ConnectionHolder.StartTransaction();

                var morsToCreate =
                    Results.Results.Where(k => ((ManufacturingOrder) k).Create);

                var processedCounter = 1;
                
                foreach (var mor in morsToCreate)
                {
                    pb.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Processing") +
                               processedCounter++ + "/" + Results.Results.Count(k => ((ManufacturingOrder) k).Create));
                    var isNew = false;
                    // A DocEntry of 0 means the order has not been saved yet, so it is added
                    // rather than updated.
                    if (mor.DocEntry == 0)
                        isNew = true;
                    if (LinkChilds)
                        UpdateReferences(mor as ManufacturingOrder);
                    if (isNew)
                    {
                        curDocumentGen = mor.U_ItemCode;

                        #region Parent Documents

                        if ((mor as ManufacturingOrder).Parents != null &&
                            (mor as ManufacturingOrder).Parents.Count > 0)
                        {
                            // A parent counts only if both DocEntry and DocNum are nonzero, and
                            // the first such parent is linked. For example, parents (0,0) and
                            // (15,7) give DocEntry 15 and DocNum 7.
                            if ((mor as ManufacturingOrder).Parents.Any(
                                x => x.DocEntry != 0 && x.DocNum != 0))
                            {
                                mor.U_ParentMorDocEntry = (mor as ManufacturingOrder).Parents
                                    .Where(x => x.DocEntry != 0 && x.DocNum != 0).First().DocEntry;
                                mor.U_ParentMorDocNum = (mor as ManufacturingOrder).Parents
                                    .Where(x => x.DocEntry != 0 && x.DocNum != 0).First().DocNum;
                            }
                        }

                        #endregion
                        var resp = mor.Add();

                        // A result of 0 means success. Any other code throws the company's last
                        // error, which skips the remaining orders and goes to rollback.
                        if (resp == 0)
                        {
                            createdDocEntry.Add(mor);
                            // StickedObject is cast to an OrderData array, and each row is
                            // recorded by RowNo and marked Create.
                            if (IsFromMrp && (mor as ManufacturingOrder).StickedObject != null)
                                foreach (var o in ((mor as ManufacturingOrder).StickedObject as OrderData[]))
                                {
                                    CreatedMrpReferences.Add(o.RowNo);
                                    o.Create = true;
                                }
                        }
                        else
                            throw new Exception(comp.GetLastErrorDescription());
                    }
                    else
                    {
                        if (mor.Update() != 0)
                            throw new Exception(comp.GetLastErrorDescription());
                    }

                    pb.NextPosition();
                }

                // Distinct drops repeated row numbers when several orders came from the same
                // recommendation row.
                if (IsFromMrp)
                    OrderRecommendationValidator
                        .UpdateRecommendationData(MRPData,
                            CreatedMrpReferences.Distinct().ToList());
                if (inTransaction)
                    ConnectionHolder.EndTransaction("", BoWfTransOpt.wf_Commit);
                success = true;
            }
            catch (Exception e)
            {
                // Checking InTransaction avoids ending a transaction that is no longer open.
                if (inTransaction && ConnectionHolder.InTransaction())
                    ConnectionHolder.EndTransaction("", BoWfTransOpt.wf_RollBack);

                result.Add(new Error(string.Format("{0}-{1}", curDocumentGen, e.Message)));
            }
            finally
            {
                // This runs after failures too. It copies the key from GetLastObjectCode into
                // DocEntry, then reads DocNum from @DORBEFEN_OMOR for that key.
                foreach (var p in createdDocEntry.Where(p => p.GetLastObjectCode() != null && p.GetLastObjectCode() != 0))
                {
                    (p as ManufacturingOrder).DocEntry =
                        (int) p.GetLastObjectCode();
                    (p as ManufacturingOrder).DocNum = (int) QueryManager
                        .ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry",
                            p.GetLastObjectCode());
                }

                pb.Stop();
                pb.Dispose();

                // Forms are refreshed for every result, not only the ones flagged Create.
                if (success)
                    foreach (var mor in Results.Results)
                        FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR",
                            "DocEntry",
                            mor.DocEntry.ToString(), ObjectTypes.otMOR);
            }

            // This uses the same filter as the finally block, so the list holds exactly the orders
            // that received a key, and it is empty when none were added.
            createdDocEntryCopy = createdDocEntry.Where(
                    p => p.GetLastObjectCode() != null && p.GetLastObjectCode() != 0)
                .Select(p => p.DocEntry).ToList();

            return result;
        }
    }
}
