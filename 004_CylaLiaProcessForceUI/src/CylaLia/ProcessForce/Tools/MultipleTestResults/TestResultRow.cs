/*
 * Holds one recorded test result: its row number, tested value and reference, date, time,
 * inspector code and extra user columns.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.MultipleTestResults
{
    internal class TestResultRow
    {
        public int RowNo { get; set; }
        public double TestedValue { get; set; }
        public string TestedReferenceCode { get; set; }
        public string TestedReferenceName { get; set; }
        public DateTime Date { get; set; }
        public DateTime Time { get; set; }
        public string InspectorCode { get; set; }

        public Dictionary<string, object> UserColumns { get; set; }

        public TestResultRow()
        {
            // Created here so callers can add user columns without a null check.
            UserColumns = new Dictionary<string, object>(1);
        }
    }
}
