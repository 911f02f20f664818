// Requested by the database install (issue 6): the members 001's table of the same rows names
// its fields after (each typed as that field). The owner absorbs it.
namespace CylaLia.ProcessForce.Models
{
    /// <summary>A word of an operation property.</summary>
    public partial class OperationPropertyWord
    {
        public string WordCode { get; set; }
    }
}
