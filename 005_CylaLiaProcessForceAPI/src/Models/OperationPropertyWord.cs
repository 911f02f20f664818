// Used by the database install: the members 001's table of the same rows names
// its fields after (each typed as that field).

namespace CylaLia.ProcessForce.Models
{
    /// <summary>A word of an operation property.</summary>
    public partial class OperationPropertyWord
    {
        public string WordCode { get; set; }
    }
}
