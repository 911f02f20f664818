/*
 * Builds the data package that feeds the Gantt chart and hands it to the chart control as
 * serialized text. LoadPackage reads the selected order entries stored for the chart, loads
 * bookings, task statuses, normalization data, the orders themselves, their resources and
 * maintenance orders, and links between orders, while advancing a progress bar. The order of these
 * steps matters: the resource lookup fills a shared dictionary that the order conversion reads,
 * and the relation loader needs the converted orders already on the package. SetData then
 * serializes a finished package into the control, either as the first load or as a follow-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.ProcessForceScripts.Updater.Infrastructure.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.API.Tools;
using System.Data;
using Task = System.Threading.Tasks.Task;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.DI.Register.Services.FeatureLicense;
using SAPbouiCOM;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Scheduling.ScheduleManager;
using System.IO;
using CylaLia.Core.DI.Database.Connections;
using CylaLia.ProcessForce.API.Enumerators.ResourceSchedule;
using CylaLia.Core.UI.Tools;
using System.Configuration;
using CylaLia.Core.ProcessForceScripts.Updater.Infrastructure.Database;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.API.Scheduling.Helpers.DocumentLoader;
using ManufacturingOrder = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder;
using ResourceType = CylaLia.ProcessForce.API.Enumerators.ResourceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    internal partial class GantDataPreparer
    {
        private static List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.Relation>
            LoadAdvancedRelations(SchedulingDataPackage package, List<IManufacturingOrder> loadedMors)
        {
            // Relations are built only when this single configuration value equals "Y"; any other
            // result returns an empty list.
            if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_RelaGant") == "Y")
            {
                PathRetriver pathRetriever = new PathRetriver();
                var rel = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.Relation>();
                // The relation query runs only when the package holds at least one order, passing
                // every order's DocEntry as text.
                if (package.ManufacturingOrders.Count > 0)
                {
                    using (var rs = Query.SchedulingQueries.GetAllExtendedRelationsBetweenListOfMors("",
                        package.ManufacturingOrders.Select(p => p.DocEntry.ToString()).ToList()))
                    {
                        // Each record becomes a relation built from its child entry and then its
                        // parent entry, in the same child-then-parent order used for parent links
                        // below.
                        for (int i = 0; i < rs.RecordCount; i++)
                        {
                            rel.Add(new Gantt.NEW.Data.Gantt.Tasks.ExchangeData.Relation(
                                rs.Fields.Item("U_ChildDocEntry").Value, rs.Fields.Item("U_ParentDocEntry").Value));
                            rs.MoveNext();
                        }
                    }
                }

                List<int> manufacturingOrderDocEntries = package.ManufacturingOrders.Select(a => a.DocEntry).ToList();
                // Adds a link from each loaded order to its parent order when the parent entry is
                // nonzero and that parent is itself in the package; for example, order 120 with
                // parent 100 in the package yields a relation built from 120 and 100.
                foreach (var man in loadedMors)
                {
                    //From Parent
                    if (man.U_ParentMorDocEntry != 0 && manufacturingOrderDocEntries.Contains(man.U_ParentMorDocEntry))
                    {
                        rel.Add(new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.Relation(
                            man.DocEntry, man.U_ParentMorDocEntry));
                    }
                }

                // Keeps relations where either end is a package order, so a link to an order
                // outside the chart survives if the other end is inside it; Distinct then drops
                // duplicates using Relation's own equality.
                rel = rel.Where(a => package.ManufacturingOrders.Any(b => b.DocEntry == a.child) ||
                                     package.ManufacturingOrders.Any(c => c.DocEntry == a.parent)).ToList().Distinct()
                    .ToList();
                return rel;
            }

            return new List<Gantt.NEW.Data.Gantt.Tasks.ExchangeData.Relation>();
        }

        private static void SetData(SchedulingDataPackage package, GantXControl thc, int position)
        {
            MemoryStream ms = new MemoryStream();
            package.Serialize(ms);
            // The stream must be rewound after serializing, or ReadToEnd would start at the end
            // and return an empty string.
            ms.Seek(0, SeekOrigin.Begin);
            string tt = new StreamReader(ms).ReadToEnd();
            // Position 0 loads the control from scratch; any other position passes the text as
            // additional data.
            if (position == 0)
                thc.SetData(tt);
            else
                thc.SetNextData(tt);
        }

        internal static SchedulingDataPackage LoadPackage(string FormUID)
        {
            try
            {
                pbManager =
                    new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_InitializingGantChart"), 10);
                var package = new SchedulingDataPackage();
                // The stored list is kept under this form's key before deduplication, so that copy
                // keeps any duplicates and the original order.
                List<int> resources = (List<int>) FormDataHolder.GetResource("GantChart", "List");
                FormDataHolder.SetResource(FormUID,"Initialdata" ,resources);
                resources = resources.Distinct().ToList();
                
                var resLcount = GetResourceCount();
                pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadGetBookings"));
                pbManager.NextPosition();
                _bookedTimeList = GetBookedTimes(resources);
                pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadPDCInformations"));
                pbManager.NextPosition();
                var statuses = TaskStatusHelper.GetTaskStatusForMors("", resources);
                pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadNormalizationData"));
                pbManager.NextPosition();
                package.NormalizationData = GetNormalizeData(resources);

                var manufacturingOrders = new List<Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder>();
                var pdcTasks = new List<PDCTask>();
                pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadManufacturingOrders",
                    new object[] {resources.Count}));
                pbManager.NextPosition();

                var loadedMors =
                    BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>("", ObjectTypes.ManufacturingOrder,
                        resources);

                pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadValidatingManufacturingOrders"));
                pbManager.NextPosition();
                // Validation may replace the list passed by reference; any text it returns is
                // shown later as a warning on the package.
                string validateManufacturingOrders = ValidateManufacturingOrders(ref loadedMors);
                // Collects each distinct resource code used by the orders' routing operations,
                // skipping resources of the maintenance-order type.
                List<string> usedResources = loadedMors
                    .SelectMany(p => p.RoutingOperationResources.Where(s => s.U_RscType != ResourceType.MaintenanceOrder)
                        .Select(k => k.U_RscCode).Distinct()).Distinct().ToList();

                pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadGetResources", new object[] {usedResources.Count}));
                pbManager.NextPosition();
                
                // GetAllResourcesFast fills this dictionary, and GetMORSDAtaBulk reads it, so the
                // resources must be loaded before the orders are converted. LoadAdvancedRelations
                // in turn reads package.ManufacturingOrders, so it has to run after them.
                Dictionary<string, ExctendedInformations> info = new Dictionary<string, ExctendedInformations>();
                
                package.Resources = GetAllResourcesFast(usedResources, ref info);
                package.MaintenanceOrders = GetMaintenanceOrders(package.Resources);
                package.ManufacturingOrders = GetMORSDAtaBulk(loadedMors, statuses, info);
                package.AdvancedMorRelations = LoadAdvancedRelations(package, loadedMors);
                
                    
                package.Databasename = ConnectionHolder.Company.CompanyDB;
                package.Server = ConnectionHolder.Company.Server;
                package.SystemDateTime = ConnectionHolder.GetCompanyDate("").ToString("yyyy-MM-dd");
                package.DBSererType = (int) ConnectionHolder.Company.DbServerType;
                package.UserName = ConnectionHolder.Company.UserName;

                // Resets the class-level resource list, not the local list built above.
                GantDataPreparer.usedResources = new List<string>();
                if (!string.IsNullOrEmpty(validateManufacturingOrders))
                {
                    package.WarningInformations = string.Format(
                        Translation.GetTranslatedMessage("DORBEFEN_GantValidationsRemoverMors"),
                        validateManufacturingOrders);
                }
                SetRefreshDateOnForm(FormUID);
                // The dump runs only when the DumpGanttData app setting exists and equals "true"
                // in any letter case.
                if (ConfigurationManager.AppSettings.AllKeys.Contains("DumpGanttData") &&
                    ConfigurationManager.AppSettings["DumpGanttData"].ToString()
                        .Equals("true", StringComparison.CurrentCultureIgnoreCase))
                {
                    // A failed write to the dump file only shows a short status-bar warning, so
                    // the package is still returned.
                    try
                    {
                        using (StreamWriter stream = new StreamWriter(@"c:\Temp\schdata.xml"))
                        {
                            package.Serialize(stream.BaseStream);
                        }
                    }
                    catch (Exception)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            @"Failed to save gantt Data to File c:\Temp\schdata.xml ", BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Warning);
                    }
                    
                }
                // Errors from stopping or disposing the progress bar are swallowed so they cannot
                // replace the finished package with an exception.
                try
                {
                    pbManager.Stop();
                    pbManager.Dispose();
                }
                catch
                {
                }
                // Cleanup of the time bookings happens on both the success and the failure path,
                // before the package is returned or the exception is rethrown.
                ClearTimeBookings();
                return package;
            }
            catch (Exception)
            {
                try
                {
                    pbManager.Stop();
                    pbManager.Dispose();
                }
                catch
                {
                }
                ClearTimeBookings();
                // A bare throw rethrows the original exception with its stack trace, after the
                // progress bar and bookings have been cleaned up.
                throw;
            }
        }
        
        
    }
}
