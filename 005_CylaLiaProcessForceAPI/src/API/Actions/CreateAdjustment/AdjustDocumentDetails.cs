using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Actions.CreateAdjustment
{
    /// <summary>
    /// What the user chose for the documents of an order's adjustment, written from its callers: the
    /// order's context menu says which series the dialog asks for (issue for production, receipt from
    /// production, journal entry) and gives the memos; the client's message box handler shows the
    /// series, dates and memo dialog and keeps the chosen series by object type (59, 60, 30), dates and memos.
    /// </summary>
    public static class AdjustDocumentDetails
    {
        public static bool seriesForIssueForProduction;
        public static bool seriesForReceiptFromProduction;
        public static bool seriesForJournalEntries;
        public static Dictionary<string, int> seriesForDocuments = new Dictionary<string, int>();
        public static string DocMemo;
        public static string JrnlMemo;
        public static DateTime documentsDate;
        public static DateTime TaxDate;
    }
}
