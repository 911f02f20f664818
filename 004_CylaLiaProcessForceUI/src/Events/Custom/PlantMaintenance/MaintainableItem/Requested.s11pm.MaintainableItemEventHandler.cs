using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    partial class MaintainableItemEventHandler
    {
        // The same two look-ups as in MaintainableItemEventHandler.6.2.cs, which stays out of the
        // build (it needs MaintainableItemUITools); the choose-from-list piece (.2.2) calls them.
        // These copies go once that piece builds.
        private static string GetEffectiveMeterUnitType(string emType)
        {
            CylaLia.Core.DI.Database.QueryManager manager = new CylaLia.Core.DI.Database.QueryManager();
            manager.SimpleTableName = "@DORBEFEN_OEMT";
            manager.SetSimpleResultFields("U_MeterUnit");
            manager.SetSimpleWhereFields("Code");
            using (CylaLia.Core.DI.Database.CTRecordset rs = manager.ExecuteSimpleParameters("", emType))
            {
                if (rs.RecordCount > 0)
                    return rs.Fields.Item("U_MeterUnit").Value;
                return "";
            }
        }

        private List<string> GetEquipmentCards(string itemCode)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.CommandText = string.Format(MaintainableItemQueries.GetEquipmentCards, itemCode?.Replace("'", "''"));
            List<string> result = new List<string>();
            using (var rs = qm.Execute())
            {
                var total = rs.RecordCount;
                for (int i = 0; i < total; i++)
                {
                    string value = rs.Fields.Item("insID").Value.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                        result.Add(value);
                    rs.MoveNext();
                }
                return result;
            }
        }
    }
}
