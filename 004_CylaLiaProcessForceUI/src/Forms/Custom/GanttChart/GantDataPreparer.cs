/*
 * Builds the data package for a Gantt chart form from manufacturing order document entries held in
 * FormDataHolder. RefreshPackage drives the whole load in a fixed order: booked times go into the
 * static _bookedTimeList, then come task statuses, normalization data, the bulk-loaded
 * manufacturing orders, their resources, maintenance orders and advanced relations. A
 * ProgressBarManager is advanced between the steps. Each reader helper walks a CTRecordset row by
 * row into a list of DTOs. The finally block stops the progress bar and calls ClearTimeBookings
 * whether or not loading succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.API.Scheduling.MaintenanceOrder;
using CylaLia.ProcessForce.API.Scheduling.Normalizatoin;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.XmlMessages;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItems;
using SAPbouiCOM;
using TranslationHolder = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    partial class GantDataPreparer
    {
        /// <summary>
        /// Reset to a new empty list at the end of each successful refresh.
        /// </summary>
        static List<string> usedResources;
        /// <summary>
        /// Static state holding the booked times of the refresh in progress; it is assigned before
        /// the orders are converted and is shared by every caller of this class.
        /// </summary>
        static List<BookedTimes> _bookedTimeList;
        static List<BookedTimes> GetBookedTimes(IEnumerable<int> docentrys)
        {
            List<BookedTimes> output = new List<BookedTimes>();
            // With no entries it returns an empty list and runs no query at all.
            if (docentrys.Any() == false)
                return output;
            using ( CTRecordset recordset = Query.TechnologyQueries.GetWholeCompleatedTime(string.Empty, docentrys))
            {

                // Rows are read by count, and MoveNext must follow each row, otherwise the same
                // first row would be read RecordCount times.
                for ( int i = 0; i < recordset.RecordCount; i++ )
                {
                    // The BookedTimes constructor reads its values from the recordset's current
                    // row.
                    BookedTimes RecordData = new BookedTimes(recordset.Fields);
                    output.Add(RecordData);
                    recordset.MoveNext();
                }
            }
            return output;
        }

        /// <summary>
        /// Method reads sales order DocEntry, DocNum, CardCode, CardName, Ref1, and returns list of DTO 
        /// </summary>
        public static List<SalesOrder> GetSalesOrderData(IEnumerable<int> docentrys)
        {
            List<SalesOrder> output = new List<SalesOrder>();
            using (CTRecordset recordset = Query.SchedulingQueries.GetSalesOrderReferences(string.Empty, docentrys))
            {
                for (int i = 0; i < recordset.RecordCount; i++)
                {
                    // The Ref property is filled from the Ref1 column; the other properties take
                    // the columns of the same name.
                    SalesOrder salesOrder = new SalesOrder
                    {
                        DocEntry = recordset.Fields.Item("DocEntry").Value,
                        DocNum = recordset.Fields.Item("DocNum").Value,
                        CardCode = recordset.Fields.Item("CardCode").Value,
                        CardName = recordset.Fields.Item("CardName").Value,
                        Ref = recordset.Fields.Item("Ref1").Value
                    };

                    output.Add(salesOrder);
                    recordset.MoveNext();
                }
            }
            return output;
        }

        /// <summary>
        /// Method reads information about PDCTasks. Returns list of DTO.
        /// </summary>
        internal static List<PDCTask> GetPDCTasks()
        {
            List<PDCTask> output = new List<PDCTask>();
            using (CTRecordset recordset = Query.SchedulingQueries.GetPDCTasks(string.Empty))
            {
                for (int i = 0; i < recordset.RecordCount; i++)
                {
                    // Each PDCTask is built from the current row's fields before the cursor
                    // advances.
                    output.Add(new PDCTask(recordset.Fields));
                    recordset.MoveNext();
                }
            }
            return output;
        }

        private static void SetRefreshDateOnForm(string formUID)
        {
            // Any failure, such as the form being closed or lacking the item, is swallowed so that
            // the refresh still returns its package.
            try
            {
                SetRefreshDateOnForm((CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID)));
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Writes only the time part of the company date-time into the RefDate static text.
        /// </summary>
        private static void SetRefreshDateOnForm(Form frm)
        {
            ((StaticText)frm.Items.Item("RefDate").Specific).Caption = (CylaLia.Core.Connection.ConnectionHolder.GetCompanyDateTime("")).ToShortTimeString();
        }

        internal static SchedulingDataPackage RefreshPackage(string FormUID)
        {
            // Created with ten positions; the steps below advance it six times.
            pbManager = new ProgressBarManager(ConnectionHolder.Application, TranslationHolder.GetTranslatedMessage("DORBEFEN_InitializingGantChart"), 10);

            SchedulingDataPackage Package = new SchedulingDataPackage();
            try
            {

            List<int> DocEntryList;

            // The entries are shared under the GantChart key, and the cast requires them to be
            // stored as a List<int>.
            DocEntryList = (List<int>)FormDataHolder.GetResource("GantChart", "List");

            // Stored before deduplication, so Initialdata keeps duplicates and the original order.
            FormDataHolder.SetResource(FormUID, "Initialdata", DocEntryList);

            // For example, [5, 5, 7] becomes [5, 7], so each order is loaded once.
            DocEntryList = DocEntryList.Distinct().ToList();

            GetResourceCount();
            pbManager.SetText(TranslationHolder.GetTranslatedMessage("DORBEFEN_LoadGetBookings"));
            pbManager.NextPosition();
            _bookedTimeList = GetBookedTimes(DocEntryList);


            pbManager.SetText(TranslationHolder.GetTranslatedMessage("DORBEFEN_LoadPDCInformations"));
            pbManager.NextPosition();
            List<TaskStatusHelper> TasksStatu = TaskStatusHelper.GetTaskStatusForMors(string.Empty, DocEntryList);

            pbManager.SetText(TranslationHolder.GetTranslatedMessage("DORBEFEN_LoadNormalizationData"));
            pbManager.NextPosition();
            Package.NormalizationData = GetNormalizeData(DocEntryList);

            pbManager.SetText(TranslationHolder.GetTranslatedMessage("DORBEFEN_LoadManufacturingOrders",DocEntryList.Count));
            pbManager.NextPosition();
            List<CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder> _manufacturingOrders = BulkUdoConverter.GetBulkObjects<int,IManufacturingOrder>(string.Empty, ObjectTypes.ManufacturingOrder, DocEntryList);
            pbManager.SetText(TranslationHolder.GetTranslatedMessage("DORBEFEN_LoadValidatingManufacturingOrders"));
            pbManager.NextPosition();
            // Passed by ref, so the validation may replace the list; every later step uses
            // whatever list it leaves.
            ValidateManufacturingOrders(ref _manufacturingOrders);

            // Input-type resources are dropped and codes are deduplicated. For example, order A
            // with R1, R1 and input I1, and order B with R1 and R2, give [R1, R2].
            var allResourceCodes = _manufacturingOrders.SelectMany(p => p.RoutingOperationResources.Where(s => s.U_RscType != CylaLia.ProcessForce.API.Enumerators.ResourceType.Input).Select(k => k.U_RscCode).Distinct()).Distinct().ToList();
            pbManager.SetText(TranslationHolder.GetTranslatedMessage("DORBEFEN_LoadGetResources",allResourceCodes.Count));
            pbManager.NextPosition();

            // Filled through ref by GetAllResourcesFast and then handed to GetMORSDAtaBulk, so
            // these two calls must stay in this order.
            Dictionary<string, CylaLia.ProcessForce.API.Scheduling.Gantt.ExctendedInformations> resourceExctentedInformation = new Dictionary<string, CylaLia.ProcessForce.API.Scheduling.Gantt.ExctendedInformations>();
            Package.Resources = GetAllResourcesFast(allResourceCodes,ref resourceExctentedInformation);

            // Depends on Package.Resources, so it must run after the resources are loaded.
            Package.MaintenanceOrders = GetMaintenanceOrders(Package.Resources);

            Package.ManufacturingOrders = GetMORSDAtaBulk(_manufacturingOrders, TasksStatu, resourceExctentedInformation);

            // Runs last because it receives the package with its resources, maintenance orders and
            // orders already set.
            Package.AdvancedMorRelations = LoadAdvancedRelations(Package, _manufacturingOrders);
            usedResources = new List<string>();
            SetRefreshDateOnForm(FormUID);
            }
            finally
            {
            // Errors from stopping or disposing are ignored so that ClearTimeBookings still runs.
            try
            {
                pbManager.Stop();
                pbManager.Dispose();
            }
            catch
            { }
            ClearTimeBookings();
            }
            // Reached only without an exception; otherwise the exception propagates after the
            // finally block runs.
            return Package;
        }
    }
}
