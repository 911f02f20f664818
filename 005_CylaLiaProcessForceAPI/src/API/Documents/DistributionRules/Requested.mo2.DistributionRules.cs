namespace CylaLia.ProcessForce.API.Documents.DistributionRules
{
    public static partial class DistributionRules
    {
        /// <summary>The values UseMultiDimensions gives.</summary>
        public enum MultiDimension
        {
            Disabled = 0,
            Enabled = 1,
        }
    }
}
