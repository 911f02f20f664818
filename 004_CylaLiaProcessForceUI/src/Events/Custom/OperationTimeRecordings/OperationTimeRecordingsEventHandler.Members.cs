// Members of the time recording screen's item handler that its piece .CustomSelectors (the order-operation selector)
// reads and that no copy of the class declares: the selector's lists, written from their caller (the
// selector's captions and the columns its OnDataSelectionAfter reads by name) on 001's tables.

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    internal partial class OperationTimeRecordingsEventHandler
    {
        /// <summary>
        /// The manufacturing orders' operation resource lines (DORBEFEN_MOR16) with the order's number, the
        /// operation's name and sequence and the resource's name, then the planned times and line values
        /// that a picked line copies. A judgement: the lists opened from the order, operation and resource
        /// columns are the same (no file tells them apart).
        /// </summary>
        private const string QueryForSelector =
            "SELECT T1.\"DocNum\", T0.\"U_OprCode\", T3.\"U_OprName\", T2.\"U_OprSequence\", T0.\"U_RscCode\", T4.\"U_RscName\", " +
            "T0.\"DocEntry\", T0.\"U_LineNum\", T0.\"U_NrOfResources\", T0.\"U_QueueTotal\", T0.\"U_SetupTotal\", T0.\"U_RunTotal\", T0.\"U_StockTotal\", " +
            "T0.\"U_QueueTime\", T0.\"U_SetupTime\", T0.\"U_RunTime\", T0.\"U_StockTime\", T0.\"U_Project\", " +
            "T0.\"U_OcrCode\", T0.\"U_OcrCode2\", T0.\"U_OcrCode3\", T0.\"U_OcrCode4\", T0.\"U_OcrCode5\", T0.\"U_Qty\" " +
            "FROM \"@DORBEFEN_MOR16\" T0 " +
            "INNER JOIN \"@DORBEFEN_OMOR\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
            "LEFT JOIN \"@DORBEFEN_MOR12\" T2 ON T2.\"DocEntry\" = T0.\"DocEntry\" AND T2.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" " +
            "LEFT JOIN \"@DORBEFEN_OOPR\" T3 ON T3.\"U_OprCode\" = T0.\"U_OprCode\" " +
            "LEFT JOIN \"@DORBEFEN_ORSC\" T4 ON T4.\"U_RscCode\" = T0.\"U_RscCode\" " +
            "ORDER BY T1.\"DocNum\", T2.\"U_OprSequence\", T0.\"U_LineNum\"";

        private static string QueryForSelectorMOR => QueryForSelector;

        private static string QueryForSelectorOPR => QueryForSelector;

        private static string QueryForSelectorRSC => QueryForSelector;
    }
}
