namespace CylaLia.ProcessForce.UI.Constraints
{
    /// <summary>
    /// The constraints of the business distribution rules, which the serial number details data
    /// handler imports with <c>using static</c>; it calls none of them, so none is written here.
    /// </summary>
    internal static class BusinessDistributionRuleConstraints
    {
    }
}
