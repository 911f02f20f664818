using System;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Resources.MORSelector
{
    /// <summary>
    /// The queries of the manufacturing order selection screens, kept as named texts: GetResurce(name)
    /// gives the text of the member of that name.
    /// </summary>
    public static partial class MORSelectorResourceManager
    {
        public static string GetResurce(string name)
        {
            var field = typeof(MORSelectorResourceManager).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
                throw new ArgumentException("No query named " + name, nameof(name));
            return (string)field.GetValue(null);
        }

        /// <summary>
        /// The manufacturing orders among @docEntries (an IN list) that have production data collection
        /// tasks still open: the order (U_BaseEntry) of each running task entry (DORBEFEN_OTRT), once
        /// per entry.
        /// </summary>
        internal const string docEntriesOfMorsThatHaveOpenedPDCTasks =
            "SELECT T0.\"U_BaseEntry\" FROM \"@DORBEFEN_OTRT\" T0 WHERE T0.\"U_BaseEntry\" IN (@docEntries)";
    }
}
