using CylaLia.ProcessForce.API.Documents.PickOrder;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>Whether the bin allocation is the one of the picked serial line (serial.ItmLn: its line number).</summary>
        private static bool snFilter(IPickOrderBinAllocations allocation, dynamic serial)
        {
            return allocation.U_SnAndBnLine == (int)serial.ItmLn;
        }
    }
}
