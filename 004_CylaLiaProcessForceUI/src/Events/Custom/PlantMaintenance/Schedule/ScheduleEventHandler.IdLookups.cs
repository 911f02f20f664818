/*
 * Resolves values from the schedule form into ids, each through a one-column lookup where a single
 * table is matched on one column. Both methods return an empty string, not null, when the input is
 * empty or no row matches, so callers can treat "" as "not found".
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Looks up UomEntry in OUOM where UomCode equals the given code; a code with no row yields
        /// "".
        /// </summary>
        private string GetUnitOfMeasureId(string uomCode)
        {
            // Null or empty input returns early without querying.
            if (string.IsNullOrEmpty(uomCode))
            {
                return "";
            }

            QueryManager qm = new QueryManager
            {
                SimpleTableName = "OUOM"
            };
            qm.SetSimpleResultFields("UomEntry");
            qm.SetSimpleWhereFields("UomCode");

            // The using block disposes the recordset on every return path, and the value is read
            // from the current row.
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", uomCode))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }

                return rs.Fields.Item("UomEntry").Value.ToString();
            }
        }

        /// <summary>
        /// Follows the same pattern against OUSR, matching USER_CODE and returning USERID as text.
        /// </summary>
        private string GetUserId(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return "";
            }

            QueryManager qm = new QueryManager
            {
                SimpleTableName = "OUSR"
            };
            qm.SetSimpleResultFields("USERID");
            qm.SetSimpleWhereFields("USER_CODE");

            using (CTRecordset rs = qm.ExecuteSimpleParameters("", userName))
            {
                // An unmatched name returns "" rather than throwing.
                if (rs.RecordCount == 0)
                {
                    return "";
                }

                return rs.Fields.Item("USERID").Value.ToString();
            }
        }
    }
}
