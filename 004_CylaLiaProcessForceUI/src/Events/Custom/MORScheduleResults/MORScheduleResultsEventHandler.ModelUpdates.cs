/*
 * Edits to a schedule-results form are applied to the manufacturing orders in the form's
 * ScheduleResultModel and copied into the form's "Data" table. A choose-from-list hook narrows
 * routing choices to the routings available for the clicked row's item and revision. Each update
 * helper changes one order, then writes the new value into the table row at that order's position
 * in model.Results.Results, so table rows and list entries must stay in the same order. Changes
 * then spread in one of two ways: to orders whose Parents contain the edited order, or to orders
 * whose U_SOEntry equals its DocEntry.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults;
using CylaLia.ProcessForce.Tools.Schedule;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using ManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;

    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the routing-code list is filtered; every other choose-from-list event passes
            // through unchanged.
            if (itemEvent.CFL_Event.ChooseFromListUID == "RtgCodeCFL")
            {
                var model = FormDataHolder.GetResource(FormUID, "Model") as ScheduleResultModel;
                var dt1 = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                // The clicked grid row is converted to its data-table row, since sorting can make
                // the two differ.
                var cCode = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);

                // The data-table row number is used directly as an index into Results, which
                // relies on the row alignment described above.
                var mor = model.Results.Results[cCode];
                var itemcode = mor.U_ItemCode;
                var revision = mor.U_Revision;
                var treeIDs = GetAvalibleRouting(itemcode, revision);
                // When the item and revision have no routing, the event is marked not to bubble.
                if (treeIDs.Count == 0)
                    SetBubbleEvent(false);
                var cfl = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                // One OR condition is built on U_RtgCode for each routing code, so the list shows
                // only those codes.
                var conditions = treeIDs.ToArray().AddOrConditions("U_RtgCode");
                cfl.SetConditions(conditions);
            }
        }

        /// <summary>
        /// Reads the first column of every row into a list, stepping with MoveNext up to
        /// RecordCount; an empty string is passed as the query's first argument.
        /// </summary>
        private List<string> GetAvalibleRouting(string itemcode, string revision)
        {
            using (var recordset = Query.TechnologyQueries.GetAvalibleRouting(string.Empty, itemcode, revision))
            {
                List<string> list = new List<string>();
                for (int i = 0; i < recordset.RecordCount; i++)
                {
                    list.Add(recordset.Fields.Item(0).Value);
                    recordset.MoveNext();
                }

                return list;
            }
        }

        /// <summary>
        /// Both the date and the time field get the same DateTime. The time column is formatted
        /// from the SAP 24-hour setting, so 14:05 becomes "14:05" or "02:05PM". With updateChilds
        /// set to false, only this order and its row change.
        /// </summary>
        private void UpdateRecommendationStartDateForModel(DateTime date, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable datatable, bool updateChilds = true)
        {
            DateTimeFormattingSapSettings datesettings = DateTimeFormattingSapSettings.InitializeFromUIConnection();
            ParentMor.U_RecommendationStartDate = date;
            ParentMor.U_RecommendationStartTime = date;

            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("RecStDat", index, date);
            datatable.SetValue("RecStTim", index, date.ToString(datesettings.h24 ? "HH:mm" : "hh:mmtt"));
            // Children are the orders that list ParentMor among their Parents. Each child recurses
            // with updateChilds true, so the whole descendant tree gets the date.
            var childs = model.Results.Results.Where(p => (p as ManufacturingOrder).Parents.Any(r => r == ParentMor)).ToList();
            if (updateChilds)
                foreach (var child in childs)
                {
                    UpdateRecommendationStartDateForModel(date, child, model, datatable, true);
                }
        }

        /// <summary>
        /// Same pattern as the start-date helper, applied to the end date and time and the
        /// "RecEnDat"/"RecEnTim" columns.
        /// </summary>
        private void UpdateRecommendationEndDateForModel(DateTime date, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable datatable, bool updateChilds = true)
        {
            DateTimeFormattingSapSettings datesettings = DateTimeFormattingSapSettings.InitializeFromUIConnection();
            ParentMor.U_RecommendationEndDate = date;
            ParentMor.U_RecommendationEndTime = date;
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("RecEnDat", index, date);
            datatable.SetValue("RecEnTim", index, date.ToString(datesettings.h24 ? "HH:mm" : "hh:mmtt"));
            var childs = model.Results.Results.Where(p => (p as ManufacturingOrder).Parents.Any(r => r == ParentMor)).ToList();
            if (updateChilds)
                foreach (var child in childs)
                {
                    UpdateRecommendationEndDateForModel(date, child, model, datatable, true);
                }
        }

        /// <summary>
        /// Spreads along the U_SOEntry link instead of Parents, and has no flag to stop it, so
        /// every linked order is updated.
        /// </summary>
        private void UpdateReqDateForModel(DateTime date, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable datatable)
        {
            DateTimeFormattingSapSettings datesettings = DateTimeFormattingSapSettings.InitializeFromUIConnection();
            ParentMor.U_RequiredDate = date;
            ParentMor.U_RequiredTime = date;
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("ReqDate", index, date);
            datatable.SetValue("ReqTime", index, date.ToString(datesettings.h24 ? "HH:mm" : "hh:mmtt"));
            var childs = model.Results.Results.Where(c => c.U_SOEntry == ParentMor.DocEntry).ToList();
            foreach (var child in childs)
            {
                UpdateReqDateForModel(date, child, model, datatable);
            }
        }

        private void UpdateDelDateForModel(DateTime date, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable datatable)
        {
            DateTimeFormattingSapSettings datesettings = DateTimeFormattingSapSettings.InitializeFromUIConnection();
            (ParentMor as ManufacturingOrder).DeliveryDateTime = date;
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("DelDate", index, date);
            datatable.SetValue("DelTime", index, date.ToString(datesettings.h24 ? "HH:mm" : "hh:mmtt"));
            var childs = model.Results.Results.Where(c => c.U_SOEntry == ParentMor.DocEntry).ToList();
            foreach (var child in childs)
            {
                UpdateDelDateForModel(date, child, model, datatable);
            }
        }

        private void UpdateDateForModel(DateTime date, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable datatable, bool UpdateChilds = true)
        {
            DateTimeFormattingSapSettings datesettings = DateTimeFormattingSapSettings.InitializeFromUIConnection();
            // The planning date is kept as an attached property on the model rather than in a
            // field of the order.
            model.SetAttachedProperty(ParentMor, "PlanningDate", date);
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("SchDate", index, date);
            datatable.SetValue("SchTime", index, date.ToString(datesettings.h24 ? "HH:mm" : "hh:mmtt"));
            var childs = model.Results.Results.Where(p => (p as ManufacturingOrder).Parents.Any(r => r == ParentMor)).ToList();
            if (UpdateChilds)
                foreach (var child in childs)
                {
                    UpdateDateForModel(date, child, model, datatable, true);
                }
        }

        private void UpdateDirectionForModel(string Direction, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable datatable)
        {
            // "F" maps to Forward. Any other code, including empty, maps to Backward.
            PF_MORSchedulingMthd method = Direction == "F" ? PF_MORSchedulingMthd.Forward : PF_MORSchedulingMthd.Backward;
            (ParentMor as ManufacturingOrder).FieldDictionary.SetValueWithoutHandling("U_SchedulingMtd", method);
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("Direction", index, Direction);
            var childs = model.Results.Results.Where(c => c.U_SOEntry == ParentMor.DocEntry).ToList();
            foreach (var child in childs)
            {
                // Only linked orders whose U_Freeze is YES take the parent's direction; other
                // children, and their own children, keep theirs.
                if (child.U_Freeze == API.Enumerators.YesNoType.YES)
                    UpdateDirectionForModel(Direction, child, model, datatable);
            }
        }

        private void UpdatePriorityForModel(int priority, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable datatable)
        {
            ParentMor.U_Priority = priority;
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("Priority", index, priority);

            // Every order linked through U_SOEntry gets the same priority, recursively.
            var childs = model.Results.Results.Where(c => c.U_SOEntry == ParentMor.DocEntry).ToList();
            foreach (var child in childs)
            {
                UpdatePriorityForModel(priority, child, model, datatable);
            }
        }

        private void UpdateFactorForModel(double factor, IManufacturingOrder ParentMor, ScheduleResultModel model, DataTable dataTable)
        {
            ParentMor.U_Factor = factor;
            // Formulas are recalculated only when the order reports that it needs it, so the
            // U_Quantity written below can reflect the new factor.
            if (ParentMor.RecalcRequired())
                ParentMor.RecalcFormulasNew();
            var index = model.Results.Results.IndexOf(ParentMor);
            dataTable.SetValue("Factor", index, factor);
            dataTable.SetValue("Quantity", index, ParentMor.U_Quantity);

            // The factor itself is not passed to other orders. The resulting quantity is handed to
            // the model's quantity update, which handles any further changes.
            model.UpdateQtyForModel(ParentMor.U_Quantity, ParentMor, dataTable);
        }
    }
}
