/*
 * Checks the item revisions on a sales order form before the document is added or updated, and
 * blocks the save when any row fails. Both before-events call ValidateItemRevisions, which reads a
 * switch from OADP. Only when that switch reads "Y" does it turn each matrix row into a
 * RevisionValidationDocLines object through GetDocLines. ValidateRevisions gathers each row's
 * error into one Result; every message is shown in the status bar and the event is stopped from
 * bubbling. Each row checks itself against the revision table @DORBEFEN_IDT1 for existence, status
 * and date window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using Column = SAPbouiCOM.Column;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    public partial class SalesOrderDataEventHandler:ApplicationDataEvent
    {
        public SalesOrderDataEventHandler()
        {
        }
        /// <summary>
        /// Runs before a new document is added; a failed check cancels the add through
        /// SetBubbleEvent(false).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            ValidateItemRevisions(businessObjectInfo.CurrentForm);
        }
        /// <summary>
        /// Runs the same check before an existing document is updated, so edited rows are validated
        /// as well.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            ValidateItemRevisions(businessObjectInfo.CurrentForm);
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is "139" (the sales order) are handled here.
            return businessObjectInfo.FormTypeEx == "139";
        }

        private void ValidateItemRevisions(SAPbouiCOM.Form form)
        {
            // The switch is compared case-insensitively, so "y" also enables the rules; any other
            // value skips validation entirely and lets the save go ahead.
            bool rulesActive = QueryManager.ExecuteSimpleQuery<string>("", "OADP", "U_ValRevRDR").Equals("Y", StringComparison.InvariantCultureIgnoreCase);
            if (rulesActive)
            {
                List<SalesOrderDataEventHandler.RevisionValidationDocLines> data = GetDocLines(form);
                Result result = ValidateRevisions(data);
                if (!result.Success)
                {
                    // Every collected error is shown before the event is cancelled, so one save
                    // attempt reports all failing rows rather than stopping at the first.
                    foreach (Error error in result.Errors)
                    {
                        ConnectionHolder.Application.SetStatusBarMessage(error.Message, SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    }
                    base.SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Collects at most one error per line, because Validate returns the first failure it finds
        /// for that line.
        /// </summary>
        private Result ValidateRevisions(List<RevisionValidationDocLines> data)
        {
            Result res = new Result();
            foreach (RevisionValidationDocLines line in data)
            {
                Error error = line.Validate();
                if (error!=null)
                {
                    res.Add(error);
                }
            }
            return res;
        }

        private List<RevisionValidationDocLines> GetDocLines(SAPbouiCOM.Form frm)
        {
            SAPbouiCOM.Matrix matrix = frm.Items.Item("38").Specific;
            List<SalesOrderDataEventHandler.RevisionValidationDocLines> ret = new List<RevisionValidationDocLines>();
            // Matrix rows are 1-based, hence n + 1 in each cell lookup. Column "1" gives the item
            // code, U_Revision the revision and "25" the due date.
            for (int n = 0; n < matrix.RowCount; n++)
            {
                string name=matrix.Columns.Item("1").Description;
                
                            dynamic val1 = matrix.GetCellSpecific("1", n + 1);


                string itemCode = val1.Value.Trim();
                                dynamic val = matrix.GetCellSpecific("U_Revision", n + 1);

                string revision = val.Value.Trim();
                                dynamic val31=matrix.GetCellSpecific("25", n + 1);

                string rev = val31.Value;
                DateTime dueDate=DateTime.MinValue;
                try
                {
                    // The cell holds the date as yyyyMMdd text. An empty or unparsable value is
                    // swallowed and leaves DueDate at DateTime.MinValue, which then fails the
                    // window check unless validFrom is also MinValue.
                    dueDate = DateTime.ParseExact(rev, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch { }
                SalesOrderDataEventHandler.RevisionValidationDocLines line = new RevisionValidationDocLines()
                {
                    ItemCode = itemCode,
                    Revision = revision,
                    DueDate= dueDate

                };
                ret.Add(line);
            }

            return ret;
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        private partial class RevisionValidationDocLines
        {
            public Error Validate()
            {
                // Rows without an item code are skipped without an error, so blank rows never
                // block the save.
                if (string.IsNullOrEmpty(ItemCode))
                {
                    return null;
                }
                if (string.IsNullOrEmpty(Revision))
                {
                    return new Error(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RevValidationMissingRevision", ItemCode));
                }
                // Looks up the revision by parent item code and revision code; only the first
                // returned record is read below.
                QueryManager manager = new QueryManager();
                manager.SimpleTableName = "@DORBEFEN_IDT1";
                manager.SetSimpleWhereFields("U_ParentItemCode", "U_Code");
                manager.SetSimpleResultFields("U_Status", "U_ValidFrom", "U_ValidTo");
                using (CTRecordset rs = manager.ExecuteSimpleParameters("", ItemCode, Revision))
                {
                    if (rs.RecordCount == 0)
                    {
                        return new Error(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RevValidationRevisionNotExists", ItemCode, Revision));
                    }
                    // MaxDate and MinDate keep each date within the MinValue to MaxValue range
                    // before the empty-date check below.
                    DateTime validFrom = MaxDate(DateTime.MinValue, rs.Fields.Item("U_ValidFrom").Value);
                    DateTime validTo = MinDate(DateTime.MaxValue, rs.Fields.Item("U_ValidTo").Value);
                    // A valid-to date that reads as DateTime.MinValue or as the empty date (1899-12-30)
                    // means no upper bound, so the revision stays valid from validFrom onward.
                    if (validTo == DateTime.MinValue || validTo == new DateTime(1899, 12, 30))
                    {
                        validTo = DateTime.MaxValue;
                    }
                    string stat = rs.Fields.Item("U_Status").Value;
                    // Status is checked before the date window, so a revision with a disallowed
                    // status reports that error even if its dates also fail.
                    if (!ALlowedStatuses.Any(p => string.Equals(p, stat, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return new Error(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RevValidationNotAllowedRevStaus", ItemCode, Revision));
                    }

                    if (!Between(validFrom,validTo,DueDate))
                    {
                        return new Error(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RevValidationRevisionNotValid", ItemCode, Revision));
                    }

                    return null;
                }
            }

            /// <summary>
            /// Inclusive on both ends: a due date equal to validFrom or validTo passes.
            /// </summary>
            private bool Between(DateTime from, DateTime to, DateTime value)
            { return from <= value && value <= to; }

            private DateTime MaxDate(DateTime date, DateTime date2)
            {
                if (date > date2)
                    return date;
                return date2;
            }
            private DateTime MinDate(DateTime date, DateTime date2)
            {
                if (date< date2)
                    return date;
                return date2;
            }

            public RevisionValidationDocLines()
            {
                // Only revisions in these statuses pass the status check, and Validate compares
                // them to the stored status ignoring case.
                ALlowedStatuses = new string[] { "ACT", "BPO" };
            }
        }
    }
}
