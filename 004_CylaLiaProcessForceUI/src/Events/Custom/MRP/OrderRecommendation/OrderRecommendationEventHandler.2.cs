/*
 * Turns MRP order recommendation rows into new, unsaved manufacturing orders, schedules them
 * together through the multi-order scheduler, and opens the scheduling results form with the
 * outcome. The BOM trees of all recommended items are loaded first into one shared data-loading
 * provider, which every order built afterwards reads from. Depending on a configuration flag,
 * matching rows are merged into one order or each row becomes its own order. The schedule results
 * and the source rows reach the results form through MORScheduleResultsForm members that are set
 * just before the form is dispatched. A failure at any step stops the progress bar and shows a
 * translated error instead of propagating.
 */
extern alias extreeme;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Base;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Builders.Base;
using CylaLia.Core.UI.Forms.Dialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Language;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.ProcessForce.UI.Forms.Generic;
using CylaLia.ProcessForce.UI.Forms.Generic.StandardForms;
using CylaLia.ProcessForce.UI.Forms.Generic.StandardForms.Factories.DocumentSettingsForms;
using CylaLia.Tools;
using extreeme::CylaLia.CapacityCalendarControl;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;
using Microsoft.CSharp.RuntimeBinder;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    [PostSharp.Patterns.Diagnostics.Log]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The config dictionary must contain the ManufacturingOrder key; a missing key throws
        /// inside the try and ends in the error message. The series argument is stamped on every
        /// created order, and the parent form identifier is only passed through to the results
        /// form.
        /// </summary>
        public void OpenSchedulingBoard(List<OrderData> lst, string parentOrderRecomendataionForm,
            Dictionary<OrderRecommendationDocuments, bool> config, int series)
        {
            ProgressBarManager progress = null;
            try
            {
                var parameters = new MultiScheduleParameters(String.Empty) {FromMRP = true};
                // The bar's maximum is the row count plus two, so 5 rows give a maximum of 7.
                progress = new ProgressBarManager(ConnectionHolder.Application,
                    "DORBEFEN_CreateSchedulingReport", lst.Count + 2);

                var provider = new ManufacturingOrderProductionDataLoadingProvider(String.Empty);

                // Each row's BOM tree is added from a PLINQ worker. ForAll returns only after
                // every row is processed, so the provider is filled before any order is given it.
                // Rows repeating an item code pass that code again.
                lst.AsParallel().ForAll(item =>
                {
                    provider.AddBomsTreeToReferenceDictionary(item.ItemCode);
                });

                progress.SetText($"{1}/{lst.Count + 2 }");
                progress.NextPosition();
                int counter = 1;
                // Read once from the UI connection and reused to parse every due time string
                // below.
                var systemSettings = DateTimeFormattingSapSettings.InitializeFromUIConnection();
                var orders = new List<Tuple<ManufacturingOrder, string, string>>();
                if (config[OrderRecommendationDocuments.ManufacturingOrder])
                {
                    // Rows are merged only when all seven key values match. Example: two rows for
                    // the same item, revision, due date and time, lead time, original due date and
                    // warehouse, with quantities 3 and 4, become one order of 7. A different
                    // warehouse gives two orders.
                    foreach (var item in lst.GroupBy(p => new {
                        p.ItemCode,
                        Revision = p.RevisionCode,
                        p.DueDate,
                        p.DueTime,
                        p.InternalLeadTime,
                        p.OriginalDueDate,
                        p.WarehouseCode}).Select(p => new {Key = p.Key, Items = p.ToArray()}))
                    {
                        // Items with no BOM code for that revision are skipped without notice, so
                        // fewer orders than rows can be built.
                        var bomCode = ItemUtils.Technology.GetBomCode("", item.Key.ItemCode, item.Key.Revision);

                        if (!String.IsNullOrEmpty(bomCode))
                        {
                            ManufacturingOrder mo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder);
                            mo.Create = true;
                            var hour = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(item.Key.DueTime, systemSettings);
                            // The parsed time of day is combined with the due date, and the same
                            // value fills the required and recommendation-end fields below.
                            var date = DateAndTimeConversionsToolClass.MakeDateTime(item.Key.DueDate, hour);

                            mo.DataProvider = provider;
                            mo.U_BOMCode = bomCode;
                            mo.U_Quantity = (from p in item.Items select p.Quantity).Sum();
                            mo.InternalLeadTime = DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(item.Key.InternalLeadTime);
                            mo.U_Warehouse = item.Key.WarehouseCode;
                            mo.Series = series;
                            mo.U_SchedulingMtd = PF_MORSchedulingMthd.Ending;
                            mo.U_RequiredTime = date;
                            mo.U_RequiredDate = date;
                            mo.U_RecommendationEndDate = date;
                            mo.U_RecommendationEndTime = date;
                            // In the merged branch the original delivery uses the original due
                            // date with the due time.
                            mo.OriginalDeliveryDateTime =
                                DateAndTimeConversionsToolClass.MakeDateTime(item.Key.OriginalDueDate, hour);
                            // The source rows ride along with the order, so the scheduled result
                            // can be traced back to them.
                            mo.StickedObject = item.Items;

                            // Formulas are recalculated only when the order reports that it needs
                            // it.
                            if (mo.RecalcRequired())
                                mo.RecalcFormulas();

                            // Only the order itself is read later; item code and revision are
                            // carried in the tuple.
                            orders.Add(Tuple.Create(mo, item.Key.ItemCode, item.Key.Revision));
                        }
                    }
                }
                else
                {
                    // Each row becomes its own order with its own quantity.
                    foreach (var item in lst)
                    {
                        var bomCode = ItemUtils.Technology.GetBomCode("", item.ItemCode, item.RevisionCode);

                        if (!String.IsNullOrEmpty(bomCode))
                        {
                            ManufacturingOrder mo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder);
                            mo.Create = true;
                            var hour = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(item.DueTime, systemSettings);
                            var date = DateAndTimeConversionsToolClass.MakeDateTime(item.DueDate, hour);

                            mo.DataProvider = provider;
                            mo.U_BOMCode = bomCode;
                            mo.U_Quantity = item.Quantity;
                            mo.InternalLeadTime = DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(item.InternalLeadTime);
                            mo.U_Warehouse = item.WarehouseCode;
                            mo.Series = series;
                            mo.U_SchedulingMtd = PF_MORSchedulingMthd.Ending;
                            mo.U_RequiredTime = date;
                            mo.U_RequiredDate = date;
                            mo.U_RecommendationEndDate = date;
                            mo.U_RecommendationEndTime = date;
                            // Unlike the merged branch, the original delivery here is simply the
                            // due date and time.
                            mo.OriginalDeliveryDateTime = date;
                            mo.StickedObject = new[] { item };

                            if (mo.RecalcRequired())
                                mo.RecalcFormulas();

                            orders.Add(Tuple.Create(mo, item.ItemCode, item.RevisionCode));
                        }
                    }
                }

                foreach (var item in orders)
                {
                    // Orders join the schedule input in the order they were built; the counter
                    // continues from step 1, which was already shown for BOM loading.
                    parameters.InputList.Add(item.Item1);
                    progress.NextPosition();
                    progress.SetText($"{++counter}/{lst.Count + 2 }");

                }

                progress.NextPosition();
                // The text jumps to row count plus one whatever number of orders was actually
                // built.
                progress.SetText($"{lst.Count + 1}/{lst.Count + 2 }");
                var schManager = new ScheduleManager(String.Empty);
                // Scheduling runs synchronously; the bar does not advance while it works.
                var results = schManager.Schedule(parameters);

                progress.NextPosition();
                // These settings must be in place before the dispatch below, because LoadForm is
                // called with null and passes nothing else.
                MORScheduleResultsForm.Title = Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
                MORScheduleResultsForm.Mode = Tools.Schedule.Mode.SemiCreationAdd;
                MORScheduleResultsForm.ResultsToLoad = results;
                MORScheduleResultsForm.ParentOrderRecomendationForm = parentOrderRecomendataionForm;
                MORScheduleResultsForm.FromMRP = true;
                MORScheduleResultsForm.MRPData = lst;
                MORScheduleResultsForm.ScheduleMode = "B";

                // The progress bar is stopped and disposed before the form opens; if anything
                // above throws, it is stopped and disposed in the catch block.
                progress.Stop();
                progress.Dispose();
                // Clearing the reference makes the catch block skip a second Stop and Dispose if
                // opening the form throws.
                progress = null;
                FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm(null);
            }
            catch (Exception ex)
            {
                progress?.Stop();
                progress?.Dispose();
                // The exception is registered and displayed, not rethrown, so the caller sees a
                // normal return.
                ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_MRPScheduligBoardOpeningFailed"),
                   true, ex);
            }
        }
    }
}
