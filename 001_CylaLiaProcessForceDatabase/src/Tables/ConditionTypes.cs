using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables
{
    /// <summary>
    /// The condition types of the property lines (PrpConType of the resource, operation, routing,
    /// bill of materials and manufacturing order tables): the codes the operation binding screen
    /// maps, described as the item details and test protocol screens describe them.
    /// </summary>
    internal static class ConditionTypes
    {
        /// <summary>A new dictionary each call, so no two fields share one.</summary>
        internal static Dictionary<string, string> ValidValues()
        {
            return new Dictionary<string, string>
            {
                { "EQ", "Equal" }, { "NE", "Not equal" }, { "GT", "Greater than" }, { "GE", "Greater than or equal" },
                { "LT", "Less than" }, { "LE", "Less than or equal" }, { "BT", "Between" }
            };
        }
    }
}
