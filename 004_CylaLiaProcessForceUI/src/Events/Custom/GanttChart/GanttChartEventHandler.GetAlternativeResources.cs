/*
 * Builds the list of alternative resources that the Gantt chart can offer for one routing
 * operation of a bill of materials. It reads key fields from the parameter dictionary and queries
 * the alternatives defined on the BOM routing. When the BOM gives none, it falls back to the
 * alternatives defined on the operation itself. Each remaining record set row is filtered and
 * copied into a ManufacturingOrderResources object, and the record set is released in a finally
 * block once reading ends.
 */
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Session;
using System.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.User.Preferences;
using Newtonsoft.Json;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Filters.Shared;
using CylaLia.ProcessForce.QueryFilters.Shared.Filters;
namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_GanttChart")]
    internal partial class GanttChartEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log]
        public List<ManufacturingOrderResources> GetAlternativeResources(Dictionary<string, object> parameters)
        {
            List<ManufacturingOrderResources> manufacturingOrderResources = new List<ManufacturingOrderResources>();

            // Each key must be present: a missing key throws KeyNotFoundException, and a null
            // value throws on ToString.
            var bomCode = parameters["U_BomCode"].ToString();
            var revCode = parameters["U_RevCode"].ToString();
            var rtgOprCode = parameters["U_RtgOprCode"].ToString();
            var rtgCode = parameters["U_RtgCode"].ToString();
            var oprCode = parameters["U_OprCode"].ToString();
            var rscCode = parameters["U_RscCode"].ToString();
            var rscType = parameters["U_RscType"].ToString();
            // The cast throws unless the value is a boxed bool. When it is true, the query is
            // narrowed to tools and the per-row type check below is skipped.
            var takeTools = (bool)parameters["TakeTools"];
            if (takeTools)
            {
                rscType = "T";
            }

            // The values of every parameter whose key starts with notAlt name resources to
            // exclude, e.g. notAlt1 = R02 and notAlt2 = R05 hide both.
            var notInUse = parameters.Where(p => p.Key.StartsWith("notAlt")).Select(k => k.Value.ToString()).ToList();

            var recordSetData = Query.TechnologyQueries.GetAlternativeResourcesGant(string.Empty, bomCode, revCode,
                Convert.ToInt32(rtgOprCode), rtgCode, oprCode, rscType);

            try
            {
                // This flag decides which columns are read: rows from the operation fallback are
                // never read for Code, U_LineNum, U_NrOfResources or AltTOOL.
                bool isFromAlternativeBOM = true;
                if (recordSetData.RecordCount == 0)
                {
                    // The empty first record set is released before the variable is replaced,
                    // because finally only cleans the one held at the end.
                    recordSetData.CleanMemory();
                    recordSetData = Query.TechnologyQueries.GetAlternativeResourcesFromOperationsGant(string.Empty, oprCode);
                    isFromAlternativeBOM = false;
                }


                // Rows are read by advancing the cursor with MoveNext. Every path through the
                // body, including each continue, must call it exactly once, or the same row would
                // be read again.
                for (int i = 0; i < recordSetData.RecordCount; i++)
                {
                    ManufacturingOrderResources resources = new ManufacturingOrderResources();

                    if (isFromAlternativeBOM)
                    {
                        resources.BOMCode = recordSetData.Fields.Item("Code").Value;
                        resources.BOMRscLineNum = recordSetData.Fields.Item("U_LineNum").Value;
                    }

                    resources.ResourceCode = recordSetData.Fields.Item("U_RscCode").Value;
                    resources.ResourceName = ItemUtils.Technology.GetResourceName(string.Empty, resources.ResourceCode);

                    // This is a case-sensitive match, so the resource already assigned and any
                    // listed under notAlt are not offered again.
                    bool isNotInUse = resources.ResourceCode == rscCode || notInUse.Contains(resources.ResourceCode);

                    // Rows of type L are always dropped here, whatever type was requested.
                    if (isNotInUse || recordSetData.Fields.Item("U_RscType").Value == "L")
                    {
                        recordSetData.MoveNext();
                        continue;
                    }

                    var resourceType = recordSetData.Fields.Item("U_RscType").Value;
                    // The comparison ignores case, so a requested m accepts a row of M. With
                    // takeTools set, this check is bypassed entirely.
                    if (!rscType.Equals(resourceType, StringComparison.InvariantCultureIgnoreCase) && !takeTools)
                    {
                        recordSetData.MoveNext();
                        continue;
                    }

                    resources.HasCycles = recordSetData.Fields.Item("U_HasCycles").Value == "Y";
                    resources.CycleCapacity = recordSetData.Fields.Item("U_CycleCap").Value;
                    // Operation-level alternatives are not read for a count column, so one
                    // resource is assumed.
                    resources.NumberOfResources = isFromAlternativeBOM ? recordSetData.Fields.Item("U_NrOfResources").Value : 1;
                    resources.QueueRateType = this.GEtRateType(recordSetData.Fields.Item("U_QueueRate").Value);
                    resources.SetupRateType = this.GEtRateType(recordSetData.Fields.Item("U_SetupRate").Value);
                    resources.RunRateType = this.GEtRateType(recordSetData.Fields.Item("U_RunRate").Value);
                    resources.StockRateType = this.GEtRateType(recordSetData.Fields.Item("U_StockRate").Value);
                    resources.QueueValue = recordSetData.Fields.Item("U_QueueTime").Value;
                    resources.SetupValue = recordSetData.Fields.Item("U_SetupTime").Value;

                    // T maps to Tool and M maps to Machine. Any other code falls through to
                    // Labour, since L rows never reach this line.
                    resources.RscType = resourceType == "T" ? Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Tool : (resourceType == "M"
                        ? Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Machine
                            : Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Labour);

                    if (isFromAlternativeBOM)
                        resources.RelatedTooool = recordSetData.Fields.Item("AltTOOL").Value;

                    resources.RunValue = recordSetData.Fields.Item("U_RunTime").Value;
                    resources.StockValue = recordSetData.Fields.Item("U_StockTime").Value;
                    manufacturingOrderResources.Add(resources);
                    recordSetData.MoveNext();
                }
            }

            finally
            {
                // This runs on success or on an exception, so the record set currently held is
                // always released before returning.
                recordSetData.CleanMemory();
            }

            return manufacturingOrderResources;
        }
    }
}
