/*
 * Gives the plant maintenance entity codes and their display names as a fixed list built in code,
 * with no database read.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>
    /// Holds no state and takes no token, so callers need no setup before calling.
    /// </summary>
    public static class PlantMaintenanceTools
    {
        /// <summary>
        /// The plant maintenance entities (code, name) that classes and categories belong to: the
        /// valid values of their U_Entity field.
        /// </summary>
        public static Dictionary<string, string> GetPmEntities()
        {
            // Each call builds a new dictionary, so a caller may change it without affecting later
            // calls. Keys must stay unique, since the initializer calls Add, which throws on a
            // repeated code.
            return new Dictionary<string, string>
            {
                { "MO", "Maintenance Order" },
                { "MI", "Maintainable Item" },
                { "ML", "Material List" },
                { "TS", "Task" },
                { "TR", "Trade" },
                { "QF", "Qualification" },
                { "FR", "Formula" },
                { "PP", "Physical Property Formula" },
                { "IP", "Item Property" },
                { "IA", "Inspection Aspects" },
                { "IC", "Inspection Conditions" },
                { "IM", "Inspection Methods" },
                { "PT", "Inspection Point Types" },
                { "PS", "PM Schedule" },
                { "MP", "MES Inspection Point" },
            };
        }
    }
}
