// Written from its callers (the maintainable item's and the maintenance order's context menu
// initializers): a new meter reading can be started only for a meter the maintainable item has
// among its effective meters (@DORBEFEN_MIT1, by code and meter type); IsOk tells it.
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    internal static class MeterReadingTools
    {
        internal static void GetLastReadingData(string token, ref MeterReadingData data)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_MIT1";
            queryManager.SetSimpleResultFields("U_EMType");
            queryManager.SetSimpleWhereFields("Code", "U_EMType");
            using (var recordSet = queryManager.ExecuteSimpleParameters(token, data.MiCode, data.MeterType))
            {
                data.IsOk = recordSet.RecordCount > 0;
            }
        }
    }
}
