// Used by the database install: the members 001's table of the same rows names
// its fields after (each typed as that field).

namespace CylaLia.ProcessForce.Models
{
    /// <summary>A word of an operation's input/output property.</summary>
    public partial class OperationInOutPropertyWord
    {
        public string WordCode { get; set; }
    }
}
