/*
 * Keeps the Create selection of manufacturing orders in a schedule result consistent across their
 * parent/child links, and reschedules the selected orders. Ticking an order marks all its
 * ancestors and descendants as created, while unticking clears only its descendants; each change
 * writes "Y" or "N" into the Create column of the data table row at that order's index in
 * Results.Results. Reschedule gathers orders marked Create, copies each non-frozen order's
 * attached planning date into its start or end fields, then hands them to a ScheduleManager.
 * UpdateReferences walks to the root order and copies its filled sales-order lines onto a
 * descendant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Reflection;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    partial class ScheduleResultModel

    {
        /// <summary>
        /// Follows only the first entry of Parents at each level until an order has no
        /// ManufacturingOrder parent. For example, C whose first parent is B, whose first parent is
        /// A, returns A, and a root returns itself.
        /// </summary>
        private ManufacturingOrder GetParent(ManufacturingOrder child)
        {
            var parentMap = child.Parents.FirstOrDefault() as ManufacturingOrder;
            if (parentMap == null)
            {
                return child;
            }
            else
            {
                return GetParent(parentMap);
            }
        }
        private void UpdateReferences(ManufacturingOrder mor)
        {
            var parent = GetParent(mor);
            // A root order has no ancestor to copy from, so its own sales-order lines stay as they
            // are.
            if (parent == mor)
            {
                return;

            }

            // Deletes the row at position 0 once per existing row, so every sales-order row is
            // removed before the copy.
            for (int i = mor.SalesOrders.Count - 1; i >= 0; i--)
            {
                mor.SalesOrders.DelRowAtPos(0);
            }
            // Only rows where IsRowFilled is true are copied; each one is written into the current
            // row fields and then appended by Add.
            foreach (var relation in parent.SalesOrders.Where(p => (p as ChildBeans).IsRowFilled()))

            {
                mor.SalesOrders.U_DocEntry = relation.U_DocEntry;
                mor.SalesOrders.U_DocNo = relation.U_DocNo;
                mor.SalesOrders.U_ItemCode = relation.U_ItemCode;
                mor.SalesOrders.U_ItemName = relation.U_ItemName;
                mor.SalesOrders.U_Quantity = relation.U_Quantity;
                mor.SalesOrders.U_LineNo = relation.U_LineNo;
                mor.SalesOrders.Add();
            }



        }

        internal void Reschedule()
        {
            try
            {
                var parameters = new MultiScheduleParameters(string.Empty);
                // Results without the Create flag are left out of scheduling entirely.
                foreach (var mor in Results.Results.Where(p => (p as ManufacturingOrder).Create))
                {
                    parameters.Add(mor);
                }

                foreach (var mor in parameters.InputList)
                {
                    // Frozen orders keep their planned dates but are still passed to the schedule.
                    if (mor.U_Freeze != CylaLia.ProcessForce.API.Enumerators.YesNoType.ynYes)
                    {
                        DateTime planningDate = GetAttachedProperty(mor, PlanningDatePropertyName);
                        // MinValue and MaxValue mean no planning date is attached, so the existing
                        // planned dates are kept.
                        if (planningDate != DateTime.MinValue && planningDate != DateTime.MaxValue)
                        {
                            // Reverse scheduling anchors the end and forward scheduling anchors
                            // the start, with the same DateTime used for both the date field and
                            // the time field; any other method leaves the dates unchanged.
                            if (mor.U_SchedulingMtd == PF_MORSchedulingMthd.sReverse)
                            {
                                mor.U_PlannedEndDate = planningDate;
                                mor.U_PlannedEndTime = planningDate;

                            }
                            else if (mor.U_SchedulingMtd == PF_MORSchedulingMthd.sForward)
                            {
                                mor.U_PlannedStartDate = planningDate;
                                mor.U_PlannedStartTime = planningDate;
                            }

                        }




                    }

                }


                ScheduleManager manager = new ScheduleManager(string.Empty) { UpdateLevelsAndInitialDates = false };
                manager.Schedule(parameters);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal void ChangeCreatedAtPos(int pos, SAPbouiCOM.DataTable datatable)
        {
            try
            {
                var mor = Results.Results[pos] as ManufacturingOrder;
                // Unticking affects only descendants, while ticking affects both ancestors and
                // descendants.
                if (mor.Create == false)
                {
                    DisableAllChilds(mor, datatable, pos);
                    return;

                }
                EnableAllParents(mor, datatable, pos);
                EnableAllChilds(mor, datatable, pos);

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Recurses through every entry of Parents, not just the first, until it reaches orders
        /// with null or empty Parents.
        /// </summary>
        private void EnableAllParents(ManufacturingOrder mor, SAPbouiCOM.DataTable datatable, int pos)
        {
            if (mor.Parents == null || mor.Parents.Count == 0)
            {
                return;
            }
            foreach (var parent in mor.Parents.Select(p => p as ManufacturingOrder).ToList())
            {
                parent.Create = true;
                datatable.SetValue("Create", Results.Results.IndexOf(parent), "Y");
                EnableAllParents(parent, datatable, Results.Results.IndexOf(parent));
            }


        }
        private void DisableAllChilds(ManufacturingOrder mor, SAPbouiCOM.DataTable datatable, int pos)
        {
            // Selects each result that lists mor among its Parents, meaning its children. ToList
            // takes a snapshot before any Create flag changes, and the recursion clears the whole
            // subtree.
            foreach (ManufacturingOrder parent in Results.Results.Where(p => (p as ManufacturingOrder
                                           ).Parents.Any(r => r == mor)).ToList())
            {
                parent.Create = false;
                datatable.SetValue("Create", Results.Results.IndexOf(parent), "N");
                DisableAllChilds(parent, datatable, Results.Results.IndexOf(parent));
            }



        }
        private void EnableAllChilds(ManufacturingOrder mor, SAPbouiCOM.DataTable datatable, int pos)
        {
            // Mirrors DisableAllChilds, ticking every descendant of mor and writing "Y" into its
            // row.
            foreach (ManufacturingOrder parent in Results.Results.Where(p => (p as ManufacturingOrder
                                           ).Parents.Any(r => r == mor)).ToList())
            {
                parent.Create = true;

                datatable.SetValue("Create", Results.Results.IndexOf(parent), "Y");
                EnableAllChilds(parent, datatable, Results.Results.IndexOf(parent));
            }



        }
    }
}
