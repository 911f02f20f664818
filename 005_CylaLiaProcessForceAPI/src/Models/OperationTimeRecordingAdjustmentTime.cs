/*
 * Holds one adjustment time line as auto-properties with no validation or behaviour. Dates and
 * times are separate DateTime members, and costs and quantities are doubles, so every value is
 * exactly what a caller assigns.
 */
using System;

// Used by the database install: the members 001's table of the same rows names
// its fields after (each typed as that field).
namespace CylaLia.ProcessForce.Models
{
    /// <summary>A time line of an operation time recording adjustment.</summary>
    public partial class OperationTimeRecordingAdjustmentTime
    {
        public int BaseEntry { get; set; }

        public string BaseType { get; set; }

        public int BaseDocNum { get; set; }

        public int BaseLineNum { get; set; }

        public string RelatedType { get; set; }

        public int RelatedEntry { get; set; }

        public int RelatedLine { get; set; }

        public int MORLineNum { get; set; }

        public string MORDocNum { get; set; }

        public int MORDocEntry { get; set; }

        public string OprCode { get; set; }

        public string RscCode { get; set; }

        public string TimeType { get; set; }

        /// <summary>
        /// StartDate and StartTime, like EndDate and EndTime, are two independent DateTime members;
        /// nothing here combines them or checks that the end lies after the start.
        /// </summary>
        public DateTime StartDate { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime EndTime { get; set; }

        public int WorkingHours { get; set; }

        public int Effort { get; set; }

        public int NrOfResources { get; set; }

        public int TargetEntry { get; set; }

        public int TargetLieNum { get; set; }

        public string Remarks { get; set; }

        public string AcctCode { get; set; }

        public double TimeCost { get; set; }

        public double FixedCost { get; set; }

        public double VariableCost { get; set; }

        public double ReceiptedQty { get; set; }

        public string Project { get; set; }

        /// <summary>
        /// OcrCode to OcrCode5 are five separate strings, one per member, with no check on their
        /// values.
        /// </summary>
        public string OcrCode { get; set; }

        public string OcrCode2 { get; set; }

        public string OcrCode3 { get; set; }

        public string OcrCode4 { get; set; }

        public string OcrCode5 { get; set; }

        public double ScrapQty { get; set; }

        public double ReworkQty { get; set; }

        public double Yield { get; set; }

        public double NetQty { get; set; }

        /// <summary>
        /// CloseTask, Closed and IsCleared are held as strings, not bool, so the class itself puts
        /// no limit on their text.
        /// </summary>
        public string CloseTask { get; set; }

        public string Closed { get; set; }

        public string IsCleared { get; set; }
    }
}
