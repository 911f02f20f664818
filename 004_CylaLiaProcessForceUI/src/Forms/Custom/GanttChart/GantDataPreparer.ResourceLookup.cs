/*
 * Builds the list of work resources shown on the Gantt chart from the scheduling query of all work
 * resources. GetAllResources walks the query rows, keeps only those whose full name is in
 * usedResources, and loads each kept row as a resource document by its key. GEtResourceExchange
 * then turns each loaded document into an exchange object. FillPlanningInformation copies the
 * document's non-empty planning lines into that object's additional data.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.Shared;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.CostAccounting;
using CylaLia.ProcessForce.Gantt.NEW;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using ProcessForce.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static CylaLia.ProcessForce.UI.Forms.Custom.GanttChart.PfConstant;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    internal partial class GantDataPreparer
    {
        /// <summary>
        /// Gety liczbę zasobów
        /// </summary>
        /// <returns>Liczba zasobów</returns>
        internal static int GetResourceCount()
        {
            // Runs the same query as GetAllResources with the same empty argument and returns only
            // its row count; the using block disposes the recordset.
            using (var recordset = API.Queries.Query.SchedulingQueries.GEtAllWorkResources(""))
            {
                return recordset.RecordCount;
            }
        }
        internal static List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource> GetAllResources(int count)
        {
            List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource> resourceList = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource>();
            using (var recordset = API.Queries.Query.SchedulingQueries.GEtAllWorkResources(""))
            {
                int numberOfRecords = recordset.RecordCount;
                for (int i = 0; i < numberOfRecords; i++)
                {
                    // Field 0 holds the key later used to load the document, and field 1 holds the
                    // full name that decides whether the row is kept.
                    string rscCode = recordset.Fields.Item(0).Value;
                    string rscCodeFullName = recordset.Fields.Item(1).Value;
                    if (!usedResources.Contains(rscCodeFullName))
                    {
                        // The cursor has to advance before continue; otherwise every remaining
                        // iteration would read this same skipped row again.
                        recordset.MoveNext();
                        continue;
                    }

                    // Each kept row costs one more document load by key on top of the query
                    // itself.
                    var resource = GetRessourceExcchangeByCode(rscCode);
                    resourceList.Add(resource);
                    recordset.MoveNext();


                }

            }
            return resourceList;
        }

        internal static CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource GetRessourceExcchangeByRscCode(string rsccode)
        {

            IResource rsc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oResource);
            // Looks the document up by resource code rather than by key, unlike
            // GetRessourceExcchangeByCode.
            rsc.GetByRscCode(rsccode);

            return GEtResourceExchange(rsc);
        }

        internal static CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource GetRessourceExcchangeByCode(string code)
        {
           
            IResource rsc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oResource);
            rsc.GetByKey(code);

            return GEtResourceExchange(rsc); 
        }

        private static void FillPlanningInformation(Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource resource, IResource rsc)
        {
            // A new list replaces any earlier one, so repeated calls do not duplicate entries.
            resource.AdditionalData = new List<AdditionalResourceData>();
            
            foreach (var planningInformation in rsc.PlanningInformation.Where((p) => !string.IsNullOrEmpty(p.U_PlanningInfo)))
            {
                resource.AdditionalData.Add(new AdditionalResourceData(planningInformation.U_LineNum,planningInformation.U_PlanningInfo));
            }
        }
    }



}
