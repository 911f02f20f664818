using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// The warehouse of each open licence plate form (by form UID) as it was loaded and as it is now,
    /// which the plate's data handler compares before an update.
    /// </summary>
    public static class LicensePlateJournalEventStorage
    {
        public static Dictionary<string, string> WarehouseOriginalCode = new Dictionary<string, string>();
        public static Dictionary<string, string> WarehouseCurrentCode = new Dictionary<string, string>();
    }
}
