/*
 * Builds manufacturing orders from MRP order recommendations, schedules them and opens the
 * scheduling board form with the results. A shared data provider first loads the BOM trees for
 * every recommended item code in parallel. Each order then reads from that provider. Depending on
 * the config flag, recommendations are either merged into one order per matching key or turned
 * into one order each. Every order and the semi-product orders below it go into one schedule input
 * list, which is prepared and scheduled before the results are handed to the board through static
 * properties on the form class.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.ProcessForce.UI.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    /// <summary>
    /// Main event handler responsible for displaying scheduling board, after creating order.
    /// Custom menu event: DORBEFEN_OrdRec
    /// </summary>
    [EnableEvent("DORBEFEN_OrdRec")] 
    class OrderRecommendationEventHandler : ApplicationItemEvent
    {        
        /// <summary>
        /// Opens the scheduling board.
        /// </summary>
        /// <param name="lst">The list containing all of the generated orders data.</param>
        /// <param name="parentOrderRecomendataionForm">The ID of the parent (MRP) form.</param>
        /// <param name="config">The config.</param>
        /// <param name="series">The series code.</param>
        public void OpenSchedulingBoard(List<OrderData> lst, string parentOrderRecomendataionForm, Dictionary<OrderRecommendationDocuments, bool> config, int series)
        {

            // Holds every order that will be scheduled. FromMRP marks the run as coming from MRP.
            var scheduleParameters = new MultiScheduleParameters(string.Empty);
            scheduleParameters.FromMRP = true;

            // Goes through the same preparation calls as the main parameters but is not passed to
            // Schedule. Its input list is only appended to the results.
            var mrpOrdersAndThitsBom = new MultiScheduleParameters(string.Empty);

            // The bar is sized at the item count plus two, so three recommendations give a total
            // of 5 and the first label reads "1/5".
            var pbm = new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", lst.Count + 2);
            var pbmClosed = false;
            // One provider instance is shared by the parallel BOM loading and by every order
            // created below, so all orders read the BOM trees loaded here.
            var dataProvider = new ManufacturingOrderProductionDataLoadingProvider(string.Empty);

            try
            {
                // BOM trees are loaded for all item codes concurrently before any order is built.
                Parallel.ForEach(lst, (item) =>
                {
                    dataProvider.AddBomsTreeToReferenceDictionary(item.ItemCode);
                });

                pbm.SetText($"{1}/{lst.Count + 2}");
                pbm.NextPosition();

                var counter = 1;

                // When manufacturing orders are enabled in the config, recommendations are merged.
                // Otherwise each recommendation becomes its own order.
                if (config[OrderRecommendationDocuments.ManufacturingOrder])
                {
                    // Recommendations merge only when all seven fields match. For example, two
                    // lines for the same item, revision, due date and time, lead time, original
                    // due date and warehouse, with quantities 5 and 3, become one order for 8.
                    var groupedList = lst.GroupBy(p => new {
                        ItemCode = p.ItemCode,
                        Revision = p.RevisionCode,
                        DueDate = p.DueDate,
                        DueTime = p.DueTime,
                        InternalLeadTime = p.InternalLeadTime,
                        OriginalDueDate = p.OriginalDueDate,
                        WarehouseCode = p.WarehouseCode                        
                    })
                    .Select(p => new { Key = p.Key, Items = p.ToArray() });

                    foreach (var gListItem in groupedList)
                    {
                        ManufacturingOrder manufacturingOrder = (ManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrder);

                        manufacturingOrder.Create = true;
                        
                        // Items whose code and revision give no BOM code are skipped, and for them
                        // the progress bar is not advanced.
                        var bomCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, gListItem.Key.ItemCode, gListItem.Key.Revision);

                        if (string.IsNullOrEmpty(bomCode))
                            continue;

                        manufacturingOrder.DataProvider = dataProvider;

                        manufacturingOrder.U_BOMCode = bomCode;
                        // The order quantity is the sum over every recommendation in the group.
                        manufacturingOrder.U_Quantity = gListItem.Items.Sum(p => p.Quantity);
                        manufacturingOrder.InternalLeadTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(gListItem.Key.InternalLeadTime);
                        manufacturingOrder.OriginalDeliveryDateTime = gListItem.Key.OriginalDueDate;
                        // The due time string is parsed using the date and time formatting
                        // settings read from the UI connection.
                        manufacturingOrder.U_RequiredTime = 
                                                   Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(
                                                        gListItem.Key.DueTime, 
                                                       Core.UI.Tools.DateTimeFormattingSapSettings.InitializeFromUIConnection());
                        manufacturingOrder.U_Warehouse = gListItem.Key.WarehouseCode;
                        manufacturingOrder.Series = series;
                        manufacturingOrder.U_SchedulingMtd = PF_MORSchedulingMthd.Backward;
                        manufacturingOrder.U_RequiredDate = gListItem.Key.DueDate;
                        // The source recommendations stay attached to the order, here the whole
                        // group, so each order can be traced back to the lines it came from.
                        manufacturingOrder.StickedObject = gListItem.Items;

                        
                        // Planned end date and planned end time are both taken from the due date,
                        // matching the backward scheduling method set above.
                        manufacturingOrder.U_PlannedEndDate = gListItem.Key.DueDate;
                        manufacturingOrder.U_PlannedEndTime = gListItem.Key.DueDate;

                        // Formulas are recalculated only after all header fields are set, and only
                        // when the order reports that it needs it, so the recalculation sees the
                        // final values.
                        if (manufacturingOrder.RecalcRequired())
                            manufacturingOrder.RecalcFormulas();

                        //lowerLevel semiProducts
                        var semiProdMorList = manufacturingOrder.GetMorListForSemiProductInternal(true, true, 1.0);
                        // The parent order is added before its semi-product orders.
                        scheduleParameters.InputList.Add(manufacturingOrder);
                        scheduleParameters.InputList.AddRange(semiProdMorList);

         
                        pbm.NextPosition();
                        // The counter starts at 1, so the first order created shows "2/" followed
                        // by the total.
                        pbm.SetText($"{++counter}/{lst.Count + 2}");
                    }
                }
                else
                {
                    // This path creates one order per recommendation. Unlike the grouped path, it
                    // does not set internal lead time, original delivery date or required time.
                    foreach (var item in lst)
                    {
                        ManufacturingOrder manufacturingOrder = (ManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrder);
                        manufacturingOrder.Create = true;
                        manufacturingOrder.DataProvider = dataProvider;

                        var bomCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, item.ItemCode, item.RevisionCode);
                        if (string.IsNullOrEmpty(bomCode))
                            continue;

                        manufacturingOrder.U_BOMCode = bomCode;
                        manufacturingOrder.U_Quantity = item.Quantity;
                        manufacturingOrder.U_Warehouse = item.WarehouseCode;
                                                
                        manufacturingOrder.Series = series;
                        manufacturingOrder.U_SchedulingMtd = PF_MORSchedulingMthd.Backward;
                        manufacturingOrder.U_RequiredDate = item.DueDate;
                        // The single recommendation is wrapped in a one-element array, so both
                        // paths attach an array of OrderData.
                        manufacturingOrder.StickedObject = new OrderData[] { item };

                        manufacturingOrder.U_PlannedEndDate = item.DueDate;
                        manufacturingOrder.U_PlannedEndTime = item.DueDate;

                        if (manufacturingOrder.RecalcRequired())
                            manufacturingOrder.RecalcFormulas();

                        //lowerLevel semiProducts
                        var semiProdMorList = manufacturingOrder.GetMorListForSemiProductInternal(true, true, 1.0);
                        scheduleParameters.InputList.Add(manufacturingOrder);
                        scheduleParameters.InputList.AddRange(semiProdMorList);

                        pbm.NextPosition();
                        pbm.SetText($"{++counter}/{lst.Count + 2}");
                    }
                }

                //OPEN SCHEDULING BOARD
                pbm.NextPosition();
                // The label is set from the item count rather than the counter. With three items
                // it reads "4/5" no matter how many orders were created.
                pbm.SetText($"{lst.Count + 1}/{lst.Count + 2}");
                #region formOpening

                var scheduleManager = new ScheduleManager(string.Empty);

                // Parent links, lower-level children and ordering are prepared in this sequence
                // before the parameters are passed to Schedule.
                scheduleParameters.UpdateParents();
                scheduleParameters.CreateLowerlevelChildren();
                scheduleParameters.SortMor();

                var scheduleResults = scheduleManager.Schedule(scheduleParameters);

                mrpOrdersAndThitsBom.UpdateParents();
                mrpOrdersAndThitsBom.CreateLowerlevelChildren();
                mrpOrdersAndThitsBom.SortMor();

                // These entries are appended to the scheduled results, unscheduled, so the board
                // shows them as well.
                scheduleResults.Results.AddRange(mrpOrdersAndThitsBom.InputList);
                                    
                pbm.NextPosition();

                // These static properties are set before dispatch so that they are in place when
                // the board form loads.
                MORScheduleResultsForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");

                // SemiCreationAdd is the board mode used for this MRP flow.
                MORScheduleResultsForm.Mode = Tools.Schedule.Mode.SemiCreationAdd;
                MORScheduleResultsForm.ResultsToLoad = scheduleResults;
                MORScheduleResultsForm.ParentOrderRecomendationForm = parentOrderRecomendataionForm;
                MORScheduleResultsForm.FromMRP = true;
                MORScheduleResultsForm.MRPData = lst;
                MORScheduleResultsForm.ScheduleMode = "B"; //Backwards

                // The progress bar is closed before the board form opens. On an earlier exception
                // it is closed by the handler below.
                pbm.Stop();
                pbm.Dispose();
                pbmClosed = true;
                // The board form is opened by its form ID after the progress bar has been
                // released.
                Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm(null);
                #endregion
            }
            catch (Exception ex)
            {
                // The flag stops the bar from being stopped and disposed a second time when the
                // exception comes from opening the form after it was already closed.
                if (!pbmClosed)
                {
                    pbm.Stop();
                    pbm.Dispose();
                }
                // The error is shown to the user with a translated message, and the method returns
                // without opening the board.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MRPScheduligBoardOpeningFailed"), true, ex);
                return;
            }
        }
    }
}
