/*
 * Stops a document from being added or updated when any of its matrix lines names a revision that
 * is missing, unknown, in a status outside the allowed list, or not valid on that line's due date.
 * Both before-save hooks call ValidateItemRevisions, which first checks a flag read by a
 * single-value query. If the flag is set, GetDocLines reads each matrix row into a
 * RevisionValidationDocLines object, and ValidateRevisions gathers the error each line returns.
 * Every error is then shown in the status bar, and the save is cancelled by passing false to
 * SetBubbleEvent. HandleEvent limits all of this to form type "62".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder

{
    [EnableEvent("139")]
    public partial class SalesOrderDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Add and update run the same check, so a rule change made in ValidateItemRevisions covers
        /// both.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            ValidateItemRevisions(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            ValidateItemRevisions(businessObjectInfo.CurrentForm);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "62";
        }

        private void ValidateItemRevisions(SAPbouiCOM.Form form)
        {
            // The check runs only when the flag equals "Y", ignoring case; any other value lets
            // the save go ahead unchecked.
            if (QueryManager.ExecuteSimpleQuery<string>("", "OADP", "U_ValRevRDR").Equals("Y", StringComparison.InvariantCultureIgnoreCase))
            {
                var data = GetDocLines(form);
                var result = ValidateRevisions(data);

                if (!result.Success)
                {
                    foreach (var error in result.Errors)
                        Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(error.Message, SAPbouiCOM.BoMessageTime.bmt_Short, true);

                    // Setting the bubble event to false stops the pending add or update, so the
                    // user must correct the lines first.
                    SetBubbleEvent(false);
                }
            }
        }

        private Result ValidateRevisions(List<RevisionValidationDocLines> data)
        {
            Result result = new Result();
            // A line whose Validate returns null adds nothing, so a document with no faulty lines
            // yields an empty result.
            foreach (var dl in data)
            {
                var validationResult = dl.Validate();

                if (validationResult != null)
                    result.Add(validationResult);
            }
            return result;
        }

        List<RevisionValidationDocLines> GetDocLines(SAPbouiCOM.Form frm)
        {
            SAPbouiCOM.Matrix mtx = frm.Items.Item("38").Specific;

            var documentLines = new List<RevisionValidationDocLines>();
            // The loop index is zero-based, but matrix cells are read with 1-based row numbers,
            // hence i + 1.
            for (var i = 0; i < mtx.RowCount; i++)
            {
                var itemCode = mtx.Columns.Item("1").Description;

                dynamic itemCodeValue = mtx.GetCellSpecific("1", i + 1);
                string itemCodeString = itemCodeValue.Value.Trim();

                dynamic revisionValue = mtx.GetCellSpecific("U_Revision", i + 1);
                var revision = revisionValue.Value.Trim();

                dynamic dueDateValue = mtx.GetCellSpecific("25", i + 1);
                var dueDateString = dueDateValue.Value;
                DateTime dueDate = DateTime.MinValue;

                // A due date that is empty or not in yyyyMMdd form stays DateTime.MinValue. It
                // then passes the date check only when the revision has no ValidFrom later than
                // MinValue.
                try
                {
                    dueDate = DateTime.ParseExact(dueDateString, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }


                documentLines.Add(new RevisionValidationDocLines()
                {
                    ItemCode = itemCodeString,
                    Revision = revision,
                    DueDate = dueDate
                });
            }
            return documentLines;
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }


        partial class RevisionValidationDocLines
        {
            /// <summary>
            /// Returns null when the line is acceptable, or when it has no item code, as on a blank
            /// row, so such rows are never checked.
            /// </summary>
            public Error Validate()
            {
                if (string.IsNullOrEmpty(ItemCode))
                    return null;

                if (string.IsNullOrEmpty(Revision))
                    return new Error(Translation.GetTranslatedMessage("DORBEFEN_RevValidationMissingRevision", ItemCode));

                QueryManager man = new QueryManager();

                man.SimpleTableName = "@DORBEFEN_IDT1";
                man.SetSimpleWhereFields("U_ParentItemCode", "U_Code");
                man.SetSimpleResultFields("U_Status",
                                          "U_ValidFrom",
                                          "U_ValidTo");

                // The revision is found by parent item code and code; only the current record's
                // fields are read below.
                using (var recordset = man.ExecuteSimpleParameters("", ItemCode, Revision))
                {
                    if (recordset.RecordCount == 0)
                        return new Error(Translation.GetTranslatedMessage("DORBEFEN_RevValidationRevisionNotExists", ItemCode, Revision));

                    // Clamping against MinValue leaves ValidFrom unchanged; for ValidTo, a
                    // MinValue result is taken to mean no end date and becomes MaxValue, giving an
                    // open-ended range.
                    var startDate = MaxDate(DateTime.MinValue, recordset.Fields.Item("U_ValidFrom").Value);
                    var endDate = MinDate(DateTime.MaxValue, recordset.Fields.Item("U_ValidTo").Value);
                    endDate = endDate == DateTime.MinValue ? DateTime.MaxValue : endDate;

                    var stat = recordset.Fields.Item("U_Status").Value;

                    // The status matches when it equals any allowed status, ignoring case, so
                    // "act" counts as "ACT".
                    Func<string, bool> comparaTionFunc = (p) => string.Equals(p, stat, StringComparison.InvariantCultureIgnoreCase);

                    if (!this.ALlowedStatuses.Any(comparaTionFunc))
                        return new Error(Translation.GetTranslatedMessage("DORBEFEN_RevValidationNotAllowedRevStaus", ItemCode, Revision));

                    if (!Between(startDate, endDate, DueDate))
                        return new Error(Translation.GetTranslatedMessage("DORBEFEN_RevValidationRevisionNotValid", ItemCode, Revision));

                    return null;
                }
            }

            /// <summary>
            /// Both ends are inclusive, so a due date equal to ValidFrom or ValidTo passes.
            /// </summary>
            bool Between(DateTime from, DateTime to, DateTime value)
            {
                return from <= value && value <= to;
            }

            DateTime MaxDate(DateTime date, DateTime date2)
            {
                return date > date2 ? date : date2;
            }
            DateTime MinDate(DateTime date, DateTime date2)
            {
                return date < date2 ? date : date2;
            }

            /// <summary>
            /// Every instance starts with the same two allowed statuses, "ACT" and "BPO".
            /// </summary>
            public RevisionValidationDocLines()
            {
                ALlowedStatuses = new string[] { "ACT", "BPO" };
            }
        }

    }
}
