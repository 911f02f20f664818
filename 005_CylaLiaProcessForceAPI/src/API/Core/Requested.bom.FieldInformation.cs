namespace CylaLia.ProcessForce.API.Core
{
    public partial class FieldInformation
    {
        /// <summary>A field a line shows but its table does not hold (e.g. a partner's name); never saved.</summary>
        internal bool IsDisplay { get; set; }
    }
}
