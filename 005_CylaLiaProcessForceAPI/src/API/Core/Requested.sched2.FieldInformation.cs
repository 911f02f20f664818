namespace CylaLia.ProcessForce.API.Core
{
    public partial class FieldInformation
    {
        /// <summary>Whether the field holds a time of day (a user field of the time edit type).</summary>
        public bool IsTime { get; internal set; }
    }
}
