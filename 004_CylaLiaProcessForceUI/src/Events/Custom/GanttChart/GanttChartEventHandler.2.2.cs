/*
 * Builds the list of resources that could replace the current one on a Gantt chart operation. Keys
 * from the parameter dictionary drive a query for alternative resources. When that query returns
 * no rows, it falls back to the resources of the operation itself. Each remaining row is mapped
 * onto a ManufacturingOrderResources object, and the recordset is released in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.View.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [EnableEvent("DORBEFEN_GanttChart")]
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Any key read below must be present, or the indexer throws KeyNotFoundException. The
        /// value of TakeTools must be a boxed bool, or the cast throws.
        /// </summary>
        public List<ManufacturingOrderResources> GetAlternativeResources(Dictionary<string, object> parameters)
        {
            List<ManufacturingOrderResources> resources = new List<ManufacturingOrderResources>();
            string bom = parameters["U_BomCode"].ToString();
            string rev = parameters["U_RevCode"].ToString();
            string oprNr = parameters["U_RtgOprCode"].ToString();
            string rtg = parameters["U_RtgCode"].ToString();
            string opr = parameters["U_OprCode"].ToString();
            string res = parameters["U_RscCode"].ToString();
            string type = parameters["U_RscType"].ToString();
            var takeTools = (bool)parameters["TakeTools"];
            // Forcing the type to "T" makes the query ask for tools. It also turns off the type
            // filter further down.
            if (takeTools)
                type = "T";
            // Every entry whose key starts with "notAlt" adds its value to the exclusion list, so
            // callers can exclude any number of resource codes.
            List<string> notAlt = parameters.Where(p => p.Key.StartsWith("notAlt")).Select(k => k.Value.ToString()).ToList();
            // Convert.ToInt32 throws for a non-numeric operation number. This happens before the
            // try block, so no recordset exists yet to release.
            var alternativeResourcesRs = Query.TechnologyQueries.GetAlternativeResourcesGant(string.Empty, bom, rev, Convert.ToInt32(oprNr), rtg, opr, type);
            try
            {
                // This flag records which query produced the rows, because the fallback rows lack
                // the NrOfResources and AltTOOL columns.
                bool alternativeResource = true;
                ///Takie coś trafi się raczej rzadko ale jeżeli nie ma alternatywnych zasobów wyciągne te z routinga
                if (alternativeResourcesRs.RecordCount == 0)
                {
                    // The first recordset is released before the variable is reassigned. The
                    // finally block only cleans up whichever recordset the variable holds at the
                    // end.
                    alternativeResourcesRs.CleanMemory();
                    alternativeResourcesRs = Query.TechnologyQueries.GetAlternativeResourcesFromOperationsGant(string.Empty, opr);
                    alternativeResource = false;
                }

                // The row count limits the loop, while MoveNext advances the cursor. Every skip
                // must call MoveNext before continue, or the same row would be read again.
                for (int i = 0; i < alternativeResourcesRs.RecordCount; i++)
                {

                    var alt = new ManufacturingOrderResources();
                    alt.ResourceCode = alternativeResourcesRs.Fields.Item("U_RscCode").Value;
                    if (alt.ResourceCode == res) { alternativeResourcesRs.MoveNext(); continue; }
                    if (notAlt.Contains(alt.ResourceCode)) { alternativeResourcesRs.MoveNext(); continue; }
                    // Rows of type "L" are dropped before the type comparison.
                    if (alternativeResourcesRs.Fields.Item("U_RscType").Value == "L") { alternativeResourcesRs.MoveNext(); continue; }
                    var rscType = alternativeResourcesRs.Fields.Item("U_RscType").Value;
                    // The comparison ignores case, so a row type of "m" matches a requested "M".
                    // With takeTools set, a mismatch such as "T" against "M" is still kept.
                    var typesAreEqual = type.Equals(rscType, StringComparison.InvariantCultureIgnoreCase);
                    if (!typesAreEqual && !takeTools)
                    {
                        alternativeResourcesRs.MoveNext();
                        continue;
                    }


                    alt.HasCycles = alternativeResourcesRs.Fields.Item("U_HasCycles").Value == "Y";
                    alt.CycleCapacity = alternativeResourcesRs.Fields.Item("U_CycleCap").Value;
                    // Fallback rows carry no resource count, so the count is fixed at 1.
                    if (alternativeResource)
                        alt.NumberOfResources = alternativeResourcesRs.Fields.Item("U_NrOfResources").Value;
                    else
                        alt.NumberOfResources = 1;
                    alt.QueueRateType = GEtRateType(alternativeResourcesRs.Fields.Item("U_QueueRate").Value);
                    alt.SetupRateType = GEtRateType(alternativeResourcesRs.Fields.Item("U_SetupRate").Value);
                    alt.RunRateType = GEtRateType(alternativeResourcesRs.Fields.Item("U_RunRate").Value);
                    alt.StockRateType = GEtRateType(alternativeResourcesRs.Fields.Item("U_StockRate").Value);
                    alt.QueueValue = alternativeResourcesRs.Fields.Item("U_QueueTime").Value;
                    alt.SetupValue = alternativeResourcesRs.Fields.Item("U_SetupTime").Value;
                    // "T" maps to Tool and "M" maps to Machine. Any other code maps to Labour.
                    alt.RscType = rscType == "T" ? CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Tool : rscType == "M" ? CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Machine : CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Labour;
                    // On fallback rows RelatedTooool is left unset.
                    if (alternativeResource)
                        alt.RelatedTooool = alternativeResourcesRs.Fields.Item("AltTOOL").Value;
                    alt.RunValue = alternativeResourcesRs.Fields.Item("U_RunTime").Value;
                    alt.StockValue = alternativeResourcesRs.Fields.Item("U_StockTime").Value;
                    resources.Add(alt);
                    alternativeResourcesRs.MoveNext();
                }
            }
            finally
            {
                // This release runs even when a field read or a conversion throws part-way through
                // the loop.
                alternativeResourcesRs.CleanMemory();
            }

            return resources;
        }

    }
}
