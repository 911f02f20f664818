using System;

// Used by the database install: the members 001's table of the same rows names
// its fields after (each typed as that field).
namespace CylaLia.ProcessForce.Models
{
    /// <summary>An employee's time recording in an operation time recording adjustment.</summary>
    public partial class EmployeeRecording
    {
        public int BaseLine { get; set; }

        public int EmplID { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime TimeFrom { get; set; }

        public DateTime DateTo { get; set; }

        public DateTime TimeTo { get; set; }

        public string TeamCode { get; set; }
    }
}
