/*
 * Holds the values of one substitute report row as settable properties, with a constructor that
 * gives every property a non-null starting value.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SubstituteReport
{
    class SubstituteReportRow
    {
        public int RowNo { get; set; }
        public string SubstituteCode { get; set; }
        public string SubstituteName { get; set; }
        public string SubstituteRevisionCode { get; set; }
        public double Ratio { get; set; }
        public double InStock { get; set; }
        public double RequiredQuantity { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public string Remarks { get; set; }

        /// <summary>
        /// Strings start empty rather than null and numbers start at zero, so code reading a fresh
        /// row never meets a null string.
        /// </summary>
        public SubstituteReportRow()
        {
            RowNo = 0;
            SubstituteCode = "";
            SubstituteName = "";
            SubstituteRevisionCode = "";
            Ratio = 0;
            InStock = 0;
            RequiredQuantity = 0;
            // new DateTime() equals DateTime.MinValue, so an unset validity range holds that
            // minimum on both ends.
            ValidFrom = new DateTime();
            ValidTo = new DateTime();
            Remarks = "";
        }
    }
}
