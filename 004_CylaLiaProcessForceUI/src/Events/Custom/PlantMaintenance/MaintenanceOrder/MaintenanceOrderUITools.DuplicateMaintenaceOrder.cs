/*
 * Copies one maintenance order onto another in place: header fields first, then nine child
 * collections that are emptied and rebuilt from the source rows. Three dictionaries translate
 * source line numbers into target line numbers, so that checklists and route rows can point at
 * their copied parent rows. Each parent loop therefore has to run before the loops that read its
 * map. Route order rows whose U_MO key loads into a scratch order document take their header
 * values from that loaded order, and they also pull its tasks, checklists, materials and tools
 * into the target. Each row is written through its collection's field dictionary without
 * validation, onto that collection's last row.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Structures;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    partial class MaintenanceOrderUITools
    {

        /// <summary>
        /// The source is only read; all writes go to the target, whose existing child rows are
        /// discarded. Rows with an empty key code are skipped throughout. Line numbers within each
        /// source collection must be unique, because they become dictionary keys and Dictionary.Add
        /// throws ArgumentException on a repeated key.
        /// </summary>
        internal static void DuplicateMaintenaceOrder(IMaintenanceOrder sourceMaitenanceOrder, IMaintenanceOrder targetMaitenanceOrder)
        {
            // Scratch order of the same object type, reused for every route order row. Each
            // GetByKey below loads a different order into this one instance, replacing whatever
            // the previous lookup left there.
            IMaintenanceOrder templateMO = (IMaintenanceOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.U_PMMaintenanceOrder);

            // The cast to the concrete class exposes its FieldDictionary, which the interface is
            // not used for here. The target must therefore be that concrete type, or the cast
            // throws InvalidCastException.
            FieldDictionary targetUDOFields = ((API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder)targetMaitenanceOrder).FieldDictionary;

            // Most header values are written through SetValueWithoutValidation rather than the
            // typed properties; U_Duration and U_HoursPerDay below are the only header exceptions.
            targetUDOFields["U_TemplateMO"].SetValueWithoutValidation(sourceMaitenanceOrder.U_TemplateMO);
            targetUDOFields["U_MICode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MICode);
            targetUDOFields["U_MIName"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MIName);
            targetUDOFields["U_ProblemCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_ProblemCode);
            targetUDOFields["U_MIClassCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MIClassCode);
            targetUDOFields["U_MICategoryCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MICategoryCode);
            targetUDOFields["U_MIExclude"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MIExclude);
            targetUDOFields["U_MODependent"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MODependent);
            targetUDOFields["U_JobScope"].SetValueWithoutValidation(sourceMaitenanceOrder.U_JobScope);
            targetUDOFields["U_MOType"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MOType);
            // The status is not copied: the duplicate starts as Defined, whatever state the source
            // had reached.
            targetUDOFields["U_MOStatus"].SetValueWithoutValidation(API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.Defined);
            targetUDOFields["U_MOPriority"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MOPriority);
            targetUDOFields["U_MOClassCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MOClassCode);
            targetUDOFields["U_MOCategoryCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MOCategoryCode);
            // These two go through the typed property setters instead of the field dictionary,
            // unlike the surrounding header fields.
            targetMaitenanceOrder.U_Duration = sourceMaitenanceOrder.U_Duration;
            targetMaitenanceOrder.U_HoursPerDay = sourceMaitenanceOrder.U_HoursPerDay;
            // Scheduled dates and times are copied as they are, not shifted or recalculated.
            targetUDOFields["U_SchStartDate"].SetValueWithoutValidation(sourceMaitenanceOrder.U_SchStartDate);
            targetUDOFields["U_SchEndDate"].SetValueWithoutValidation(sourceMaitenanceOrder.U_SchEndDate);
            targetUDOFields["U_SchStartTime"].SetValueWithoutValidation(sourceMaitenanceOrder.U_SchStartTime);
            targetUDOFields["U_SchEndTime"].SetValueWithoutValidation(sourceMaitenanceOrder.U_SchEndTime);
            targetUDOFields["U_MILocation"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MILocation);
            targetUDOFields["U_MaterialListCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MaterialListCode);
            targetUDOFields["U_MaterialListName"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MaterialListName);
            targetUDOFields["U_MaterialListClass"].SetValueWithoutValidation(sourceMaitenanceOrder.U_MaterialListClass);
            // Closing, failure, cause and action codes are carried over too, together with the
            // financial project and the five dimension values.
            targetUDOFields["U_ClosingProblemCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_ClosingProblemCode);
            targetUDOFields["U_FailureCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_FailureCode);
            targetUDOFields["U_CauseCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_CauseCode);
            targetUDOFields["U_ActionCode"].SetValueWithoutValidation(sourceMaitenanceOrder.U_ActionCode);
            targetUDOFields["U_FinancialProject"].SetValueWithoutValidation(sourceMaitenanceOrder.U_FinancialProject);
            targetUDOFields["U_Dimension1"].SetValueWithoutValidation(sourceMaitenanceOrder.U_Dimension1);
            targetUDOFields["U_Dimension2"].SetValueWithoutValidation(sourceMaitenanceOrder.U_Dimension2);
            targetUDOFields["U_Dimension3"].SetValueWithoutValidation(sourceMaitenanceOrder.U_Dimension3);
            targetUDOFields["U_Dimension4"].SetValueWithoutValidation(sourceMaitenanceOrder.U_Dimension4);
            targetUDOFields["U_Dimension5"].SetValueWithoutValidation(sourceMaitenanceOrder.U_Dimension5);
            targetUDOFields["U_Remarks"].SetValueWithoutValidation(sourceMaitenanceOrder.U_Remarks);



            // Each child collection is emptied by deleting from the last position down to 0; with
            // Count 3, for example, positions 2, 1 and 0 are removed in that order. Walking
            // backwards keeps every remaining index valid while rows disappear. All nine
            // collections are cleared before any of them is refilled.
            for (int i = targetMaitenanceOrder.Tasks.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.Tasks.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.Checklists.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.Checklists.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.Materials.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.Materials.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.Tools.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.Tools.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.RouteMaintenanceOrders.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.RouteMaintenanceOrders.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.RouteTasks.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.RouteTasks.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.RouteChecklists.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.RouteChecklists.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.RouteMaterials.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.RouteMaterials.DelRowAtPos(i);
            }
            for (int i = targetMaitenanceOrder.RouteTools.Count - 1; i >= 0; i--)
            {
                targetMaitenanceOrder.RouteTools.DelRowAtPos(i);
            }

            // Each map goes from a source row's U_LineNum to the U_LineNum of the row it became in
            // the target, for tasks, route tasks and route orders respectively. The first feeds
            // the checklist loops, the second the route checklist loop, and the third the route
            // task, material and tool loops.
            Dictionary<int, int> taskLineNumDictioArray = new Dictionary<int, int>(1);
            Dictionary<int, int> routeTaskLineNumDictioArray = new Dictionary<int, int>(1);
            Dictionary<int, int> routeMoLineNumDictioArray = new Dictionary<int, int>(1);


            // Tasks are copied in U_Sequence order rather than stored order, so the target rows
            // follow the sequence.
            foreach (ITask task in sourceMaitenanceOrder.Tasks.OrderBy(x => x.U_Sequence))
            {
                if (!string.IsNullOrEmpty(task.U_TaskCode))
                {
                    // Check-before pattern: the code moves to the last row and adds a new one only
                    // when that row already holds data, so an empty last row is reused. No Add
                    // follows the write in this loop, so the next pass finds the row filled and
                    // adds a new one.
                    targetMaitenanceOrder.Tasks.SetCurrentLine(targetMaitenanceOrder.Tasks.Count - 1);
                    if (((ChildBeans)targetMaitenanceOrder.Tasks).IsRowFilled())
                        targetMaitenanceOrder.Tasks.Add();

                    FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.Tasks).FieldDictionary;
                    // Only these six task fields are written; the source row's U_LineNum is not
                    // copied, and the target row keeps its own.
                    targetChildFields["U_Sequence"].SetValueWithoutValidation(task.U_Sequence);
                    targetChildFields["U_TaskCode"].SetValueWithoutValidation(task.U_TaskCode);
                    targetChildFields["U_TaskName"].SetValueWithoutValidation(task.U_TaskName);
                    targetChildFields["U_Trade"].SetValueWithoutValidation(task.U_Trade);
                    targetChildFields["U_EstimatedDuration"].SetValueWithoutValidation(task.U_EstimatedDuration);
                    targetChildFields["U_PeopleRequired"].SetValueWithoutValidation(task.U_PeopleRequired);

                    taskLineNumDictioArray.Add(task.U_LineNum, targetMaitenanceOrder.Tasks.U_LineNum);
                }
            }

            // Checklists also follow U_Sequence, but they use the add-after pattern: the code
            // writes into the current last row and then calls Add, which leaves an empty last row
            // for the next pass.
            foreach (IChecklist checkList in sourceMaitenanceOrder.Checklists.OrderBy(x => x.U_Sequence))
            {
                // A checklist not linked to a task (U_TaskLineNum of 0 or less), or one without a
                // check code, is dropped.
                if (checkList.U_TaskLineNum > 0 && !string.IsNullOrEmpty(checkList.U_CheckCode))
                {
                    targetMaitenanceOrder.Checklists.SetCurrentLine(targetMaitenanceOrder.Checklists.Count - 1);
                    targetMaitenanceOrder.Checklists.U_TaskLineNum = taskLineNumDictioArray[checkList.U_TaskLineNum];

                    FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.Checklists).FieldDictionary;
                    targetChildFields["U_Sequence"].SetValueWithoutValidation(checkList.U_Sequence);
                    targetChildFields["U_CheckCode"].SetValueWithoutValidation(checkList.U_CheckCode);
                    targetChildFields["U_CheckScope"].SetValueWithoutValidation(checkList.U_CheckScope);
                    targetChildFields["U_Type"].SetValueWithoutValidation(checkList.U_Type);
                    targetChildFields["U_RequiredEntry"].SetValueWithoutValidation(checkList.U_RequiredEntry);
                    targetChildFields["U_MeterType"].SetValueWithoutValidation(checkList.U_MeterType);
                    targetChildFields["U_AspectPointId"].SetValueWithoutValidation(checkList.U_AspectPointId);
                    targetChildFields["U_AspectPointDescription"].SetValueWithoutValidation(checkList.U_AspectPointDescription);
                    targetChildFields["U_MethodCode"].SetValueWithoutValidation(checkList.U_MethodCode);
                    targetChildFields["U_Condition"].SetValueWithoutValidation(checkList.U_Condition);
                    // The meter reading and inspection value are reset to 0 rather than copied,
                    // while the findings, follow-up and remarks text are carried over.
                    targetChildFields["U_EMReading"].SetValueWithoutValidation(0d);
                    targetChildFields["U_InspectionValue"].SetValueWithoutValidation(0d);
                    targetChildFields["U_Findings"].SetValueWithoutValidation(checkList.U_Findings);
                    targetChildFields["U_MICode"].SetValueWithoutValidation(checkList.U_MICode);
                    targetChildFields["U_FollowUp"].SetValueWithoutValidation(checkList.U_FollowUp);
                    targetChildFields["U_SourceFollowUp"].SetValueWithoutValidation(checkList.U_SourceFollowUp);
                    targetChildFields["U_MemoFollowUp"].SetValueWithoutValidation(checkList.U_MemoFollowUp);
                    targetChildFields["U_Remarks"].SetValueWithoutValidation(checkList.U_Remarks);
                    targetChildFields["U_TemplateMO"].SetValueWithoutValidation(checkList.U_TemplateMO);
                    targetChildFields["U_MainOrderStatus"].SetValueWithoutValidation(checkList.U_MainOrderStatus);
                    targetChildFields["U_MainOrderPriority"].SetValueWithoutValidation(checkList.U_MainOrderPriority);
                    targetMaitenanceOrder.Checklists.Add();
                }
            }

            // Materials and tools are copied in stored order without a sequence sort. They carry
            // no parent line, so no map is involved.
            foreach (IMaterial material in sourceMaitenanceOrder.Materials)
            {
                if (!string.IsNullOrEmpty(material.U_ItemCode))
                {
                    targetMaitenanceOrder.Materials.SetCurrentLine(targetMaitenanceOrder.Materials.Count - 1);

                    FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.Materials).FieldDictionary;
                    targetChildFields["U_ItemCode"].SetValueWithoutValidation(material.U_ItemCode);
                    targetChildFields["U_RevisionCode"].SetValueWithoutValidation(material.U_RevisionCode);
                    targetChildFields["U_MICode"].SetValueWithoutValidation(material.U_MICode);
                    targetChildFields["U_MIName"].SetValueWithoutValidation(material.U_MIName);
                    targetChildFields["U_EquipmentCard"].SetValueWithoutValidation(material.U_EquipmentCard);
                    targetChildFields["U_Quantity"].SetValueWithoutValidation(material.U_Quantity);
                    targetChildFields["U_UoM"].SetValueWithoutValidation(material.U_UoM);
                    targetChildFields["U_WhsCode"].SetValueWithoutValidation(material.U_WhsCode);
                    targetChildFields["U_IssueType"].SetValueWithoutValidation(material.U_IssueType);
                    targetMaitenanceOrder.Materials.Add();
                }
            }

            // Tools use the same add-after pattern as materials; rows without an item code are
            // skipped.
            foreach (ITool tool in sourceMaitenanceOrder.Tools)
            {
                if (!string.IsNullOrEmpty(tool.U_ItemCode))
                {
                    targetMaitenanceOrder.Tools.SetCurrentLine(targetMaitenanceOrder.Tools.Count - 1);

                    FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.Tools).FieldDictionary;
                    targetChildFields["U_ItemCode"].SetValueWithoutValidation(tool.U_ItemCode);
                    targetChildFields["U_ItemName"].SetValueWithoutValidation(tool.U_ItemName);
                    targetChildFields["U_MICode"].SetValueWithoutValidation(tool.U_MICode);
                    targetChildFields["U_MIName"].SetValueWithoutValidation(tool.U_MIName);
                    targetChildFields["U_SerialNo"].SetValueWithoutValidation(tool.U_SerialNo);
                    targetChildFields["U_Description"].SetValueWithoutValidation(tool.U_Description);
                    // Hours, quantity and total hours are copied as stored values; the total is
                    // not recomputed here.
                    targetChildFields["U_Hours"].SetValueWithoutValidation(tool.U_Hours);
                    targetChildFields["U_Quantity"].SetValueWithoutValidation(tool.U_Quantity);
                    targetChildFields["U_TotalHours"].SetValueWithoutValidation(tool.U_TotalHours);
                    targetChildFields["U_MO"].SetValueWithoutValidation(tool.U_MO);
                    targetMaitenanceOrder.Tools.Add();
                }
            }

            // Route order rows are processed in U_Sequence order and need both a code and an MI
            // code. The check-before step below places each one on a fresh or reused empty last
            // row.
            foreach (IRouteMaintenanceOrder moRoute in sourceMaitenanceOrder.RouteMaintenanceOrders.OrderBy(x => x.U_Sequence))
            {
                if (!string.IsNullOrEmpty(moRoute.U_Code) && !string.IsNullOrEmpty(moRoute.U_MICode))
                {
                    targetMaitenanceOrder.RouteMaintenanceOrders.SetCurrentLine(targetMaitenanceOrder.RouteMaintenanceOrders.Count - 1);
                    if (((ChildBeans)targetMaitenanceOrder.RouteMaintenanceOrders).IsRowFilled()) targetMaitenanceOrder.RouteMaintenanceOrders.Add();
                    // A route row counts as a master order only when its U_MO is not blank and
                    // GetByKey on the scratch order returns 0, which the code treats as the order
                    // having loaded. With a blank U_MO, short-circuit evaluation skips the lookup.
                    // With any other return value, the row's own values are used.
                    var masterMO = !string.IsNullOrWhiteSpace(moRoute.U_MO) && templateMO.GetByKey(moRoute.U_MO) == 0;

                    FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.RouteMaintenanceOrders).FieldDictionary;
                    targetChildFields["U_Sequence"].SetValueWithoutValidation(moRoute.U_Sequence);
                    // For a master order, the code, MI code, job scope, priority, duration, hours
                    // per day, warranty, schedule and dependence come from the loaded order's
                    // header. Its U_TemplateMO becomes the row code, and its scheduled start and
                    // end become the row's start and end. Otherwise each value comes from the
                    // source route row.
                    targetChildFields["U_Code"].SetValueWithoutValidation(masterMO ? templateMO.U_TemplateMO : moRoute.U_Code);
                    targetChildFields["U_MICode"].SetValueWithoutValidation(masterMO ? templateMO.U_MICode : moRoute.U_MICode);
                    targetChildFields["U_JobScope"].SetValueWithoutValidation(masterMO ? templateMO.U_JobScope : moRoute.U_JobScope);
                    targetChildFields["U_MOPriority"].SetValueWithoutValidation(masterMO ? templateMO.U_MOPriority : moRoute.U_MOPriority);
                    // Duration and hours per day are again set through typed properties rather
                    // than the field dictionary.
                    targetMaitenanceOrder.RouteMaintenanceOrders.U_Duration = masterMO ? templateMO.U_Duration : moRoute.U_Duration;
                    targetMaitenanceOrder.RouteMaintenanceOrders.U_HoursPerDay = masterMO ? templateMO.U_HoursPerDay : moRoute.U_HoursPerDay;
                    targetChildFields["U_Warranty"].SetValueWithoutValidation(masterMO ? templateMO.U_Warranty : moRoute.U_Warranty);
                    targetChildFields["U_StartDate"].SetValueWithoutValidation(masterMO ? templateMO.U_SchStartDate : moRoute.U_StartDate);
                    targetChildFields["U_StartTime"].SetValueWithoutValidation(masterMO ? templateMO.U_SchStartTime : moRoute.U_StartTime);
                    targetChildFields["U_EndDate"].SetValueWithoutValidation(masterMO ? templateMO.U_SchEndDate : moRoute.U_EndDate);
                    targetChildFields["U_EndTime"].SetValueWithoutValidation(masterMO ? templateMO.U_SchEndTime : moRoute.U_EndTime);
                    targetChildFields["U_Dependence"].SetValueWithoutValidation(masterMO ? templateMO.U_Dependence : moRoute.U_Dependence);
                    // These fields are always taken from the source route row, even for a master
                    // order.
                    targetChildFields["U_MI"].SetValueWithoutValidation(moRoute.U_MI);
                    targetChildFields["U_Branch"].SetValueWithoutValidation(moRoute.U_Branch);
                    targetChildFields["U_Percent"].SetValueWithoutValidation(moRoute.U_Percent);
                    targetChildFields["U_Dependent"].SetValueWithoutValidation(moRoute.U_Dependent);
                    targetChildFields["U_Source"].SetValueWithoutValidation(moRoute.U_Source);
                    targetChildFields["U_Complete"].SetValueWithoutValidation(moRoute.U_Complete);
                    targetChildFields["U_Remaining"].SetValueWithoutValidation(moRoute.U_Remaining);
                    targetChildFields["U_Print"].SetValueWithoutValidation(moRoute.U_Print);
                    targetChildFields["U_HasAdvRelation"].SetValueWithoutValidation(moRoute.U_HasAdvRelation);
                    targetChildFields["U_AdvRelationType"].SetValueWithoutValidation(moRoute.U_AdvRelationType);

                    // Only non-master rows enter the route order map. Source route tasks,
                    // materials and tools that point at a master row therefore find no key in the
                    // later loops and are not copied; that row's children come from the loaded
                    // order instead.
                    if (!masterMO)
                    {
                        routeMoLineNumDictioArray.Add(moRoute.U_LineNum, targetMaitenanceOrder.RouteMaintenanceOrders.U_LineNum);
                    }
                    else
                    {
                        // Master branch: the loaded order's tasks are appended to the target's
                        // RouteTasks in U_Sequence order, each linked to the route order row just
                        // written. They use the check-before pattern with no Add after the write.
                        foreach (ITask moTask in templateMO.Tasks.OrderBy(x => x.U_Sequence))
                        {
                            if (!string.IsNullOrEmpty(moTask.U_TaskCode))
                            {
                                targetMaitenanceOrder.RouteTasks.SetCurrentLine(targetMaitenanceOrder.RouteTasks.Count - 1);
                                if (((ChildBeans)targetMaitenanceOrder.RouteTasks).IsRowFilled())
                                    targetMaitenanceOrder.RouteTasks.Add();

                                // The link is the current target route order row's own U_LineNum,
                                // so no map lookup is needed here.
                                targetMaitenanceOrder.RouteTasks.U_MainOrderLineNo = targetMaitenanceOrder.RouteMaintenanceOrders.U_LineNum;

                                FieldDictionary targetChildFields1 = ((ChildBeans)targetMaitenanceOrder.RouteTasks).FieldDictionary;
                                targetChildFields1["U_Sequence"].SetValueWithoutValidation(moTask.U_Sequence);
                                targetChildFields1["U_TaskCode"].SetValueWithoutValidation(moTask.U_TaskCode);
                                targetChildFields1["U_TaskName"].SetValueWithoutValidation(moTask.U_TaskName);
                                targetChildFields1["U_Trade"].SetValueWithoutValidation(moTask.U_Trade);
                                targetChildFields1["U_EstimatedDuration"].SetValueWithoutValidation(moTask.U_EstimatedDuration);
                                targetChildFields1["U_PeopleRequired"].SetValueWithoutValidation(moTask.U_PeopleRequired);
                            }
                        }

                        // The loaded order's checklists go into the target's Checklists
                        // collection, not RouteChecklists, using the add-after pattern. Their
                        // U_TaskLineNum is translated through the same task map the source task
                        // loop built, and the key must be present there or the indexer throws
                        // KeyNotFoundException.
                        foreach (IChecklist moChecklist in templateMO.Checklists.OrderBy(x => x.U_Sequence))
                        {
                            if (moChecklist.U_TaskLineNum > 0 && !string.IsNullOrEmpty(moChecklist.U_CheckCode))
                            {
                                targetMaitenanceOrder.Checklists.SetCurrentLine(targetMaitenanceOrder.Checklists.Count - 1);
                                targetMaitenanceOrder.Checklists.U_TaskLineNum = taskLineNumDictioArray[moChecklist.U_TaskLineNum];

                                FieldDictionary targetChildFields1 = ((ChildBeans)targetMaitenanceOrder.Checklists).FieldDictionary;
                                targetChildFields1["U_Sequence"].SetValueWithoutValidation(moChecklist.U_Sequence);
                                targetChildFields1["U_CheckCode"].SetValueWithoutValidation(moChecklist.U_CheckCode);
                                targetChildFields1["U_CheckScope"].SetValueWithoutValidation(moChecklist.U_CheckScope);
                                targetChildFields1["U_Type"].SetValueWithoutValidation(moChecklist.U_Type);
                                targetChildFields1["U_RequiredEntry"].SetValueWithoutValidation(moChecklist.U_RequiredEntry);
                                // Unlike the source checklist copy above, U_Done is carried over
                                // here; the meter reading and inspection value are again reset to
                                // 0.
                                targetChildFields1["U_Done"].SetValueWithoutValidation(moChecklist.U_Done);
                                targetChildFields1["U_MeterType"].SetValueWithoutValidation(moChecklist.U_MeterType);
                                targetChildFields1["U_AspectPointId"].SetValueWithoutValidation(moChecklist.U_AspectPointId);
                                targetChildFields1["U_AspectPointDescription"].SetValueWithoutValidation(moChecklist.U_AspectPointDescription);
                                targetChildFields1["U_MethodCode"].SetValueWithoutValidation(moChecklist.U_MethodCode);
                                targetChildFields1["U_Condition"].SetValueWithoutValidation(moChecklist.U_Condition);
                                targetChildFields1["U_EMReading"].SetValueWithoutValidation(0d);
                                targetChildFields1["U_InspectionValue"].SetValueWithoutValidation(0d);
                                targetChildFields1["U_Findings"].SetValueWithoutValidation(moChecklist.U_Findings);
                                targetChildFields1["U_MICode"].SetValueWithoutValidation(moChecklist.U_MICode);
                                targetChildFields1["U_FollowUp"].SetValueWithoutValidation(moChecklist.U_FollowUp);
                                targetChildFields1["U_SourceFollowUp"].SetValueWithoutValidation(moChecklist.U_SourceFollowUp);
                                targetChildFields1["U_MemoFollowUp"].SetValueWithoutValidation(moChecklist.U_MemoFollowUp);
                                targetChildFields1["U_Remarks"].SetValueWithoutValidation(moChecklist.U_Remarks);
                                targetChildFields1["U_TemplateMO"].SetValueWithoutValidation(moChecklist.U_TemplateMO);
                                targetChildFields1["U_MainOrderStatus"].SetValueWithoutValidation(moChecklist.U_MainOrderStatus);
                                targetChildFields1["U_MainOrderPriority"].SetValueWithoutValidation(moChecklist.U_MainOrderPriority);
                                targetMaitenanceOrder.Checklists.Add();
                            }
                        }

                        // The loaded order's materials go into RouteMaterials, each linked to the
                        // current route order row, with check-before and no Add after.
                        foreach (IMaterial moMaterial in templateMO.Materials)
                        {
                            if (!string.IsNullOrEmpty(moMaterial.U_ItemCode))
                            {
                                targetMaitenanceOrder.RouteMaterials.SetCurrentLine(targetMaitenanceOrder.RouteMaterials.Count - 1);
                                if (((ChildBeans)targetMaitenanceOrder.RouteMaterials).IsRowFilled())
                                    targetMaitenanceOrder.RouteMaterials.Add();

                                targetMaitenanceOrder.RouteMaterials.U_MainOrderLineNo = targetMaitenanceOrder.RouteMaintenanceOrders.U_LineNum;

                                FieldDictionary targetChildFields1 = ((ChildBeans)targetMaitenanceOrder.RouteMaterials).FieldDictionary;
                                // Material list code, name and class come from the loaded order's
                                // header, so they are the same on every one of these rows; its
                                // name fills U_MaterialListDesc.
                                targetChildFields1["U_MaterialListCode"].SetValueWithoutValidation(templateMO.U_MaterialListCode);
                                targetChildFields1["U_MaterialListDesc"].SetValueWithoutValidation(templateMO.U_MaterialListName);
                                targetChildFields1["U_MaterialListClass"].SetValueWithoutValidation(templateMO.U_MaterialListClass);
                                targetChildFields1["U_ItemCode"].SetValueWithoutValidation(moMaterial.U_ItemCode);
                                targetChildFields1["U_RevisionCode"].SetValueWithoutValidation(moMaterial.U_RevisionCode);
                                targetChildFields1["U_Quantity"].SetValueWithoutValidation(moMaterial.U_Quantity);
                                targetChildFields1["U_UoM"].SetValueWithoutValidation(moMaterial.U_UoM);
                                targetChildFields1["U_WhsCode"].SetValueWithoutValidation(moMaterial.U_WhsCode);
                                targetChildFields1["U_IssueType"].SetValueWithoutValidation(moMaterial.U_IssueType);
                            }
                        }

                        // Tools of the loaded order go into RouteTools the same way as its
                        // materials, linked to the current route order row.
                        foreach (ITool moTool in templateMO.Tools)
                        {
                            if (!string.IsNullOrEmpty(moTool.U_ItemCode))
                            {
                                targetMaitenanceOrder.RouteTools.SetCurrentLine(targetMaitenanceOrder.RouteTools.Count - 1);
                                if (((ChildBeans)targetMaitenanceOrder.RouteTools).IsRowFilled())
                                    targetMaitenanceOrder.RouteTools.Add();

                                targetMaitenanceOrder.RouteTools.U_MainOrderLineNo = targetMaitenanceOrder.RouteMaintenanceOrders.U_LineNum;

                                FieldDictionary targetChildFields1 = ((ChildBeans)targetMaitenanceOrder.RouteTools).FieldDictionary;
                                targetChildFields1["U_ItemCode"].SetValueWithoutValidation(moTool.U_ItemCode);
                                targetChildFields1["U_ItemName"].SetValueWithoutValidation(moTool.U_ItemName);
                                targetChildFields1["U_MICode"].SetValueWithoutValidation(moTool.U_MICode);
                                targetChildFields1["U_MIName"].SetValueWithoutValidation(moTool.U_MIName);
                                targetChildFields1["U_SerialNo"].SetValueWithoutValidation(moTool.U_SerialNo);
                                targetChildFields1["U_Description"].SetValueWithoutValidation(moTool.U_Description);
                                targetChildFields1["U_Hours"].SetValueWithoutValidation(moTool.U_Hours);
                                targetChildFields1["U_Quantity"].SetValueWithoutValidation(moTool.U_Quantity);
                                targetChildFields1["U_TotalHours"].SetValueWithoutValidation(moTool.U_TotalHours);
                                targetChildFields1["U_MO"].SetValueWithoutValidation(moTool.U_MO);
                            }
                        }
                    }
                }
            }

            // Source route tasks come after the route orders because they need the route order
            // map. A row needs a positive parent line and a task code, and it is copied only when
            // its parent route order was copied as a non-master row.
            foreach (IRouteTask routetTask in sourceMaitenanceOrder.RouteTasks.OrderBy(x => x.U_Sequence))
            {
                if (routetTask.U_MainOrderLineNo > 0 && !string.IsNullOrEmpty(routetTask.U_TaskCode))
                {
                    targetMaitenanceOrder.RouteTasks.SetCurrentLine(targetMaitenanceOrder.RouteTasks.Count - 1);
                    if (routeMoLineNumDictioArray.ContainsKey(routetTask.U_MainOrderLineNo))
                    {
                        // Both patterns meet here. A filled last row, such as one left by a master
                        // order's tasks, first gets a new row added after it, and the Add after
                        // the write leaves an empty row for the next pass.
                        if (((ChildBeans)targetMaitenanceOrder.RouteTasks).IsRowFilled())
                            targetMaitenanceOrder.RouteTasks.Add();
                        targetMaitenanceOrder.RouteTasks.U_MainOrderLineNo = routeMoLineNumDictioArray[routetTask.U_MainOrderLineNo];

                        FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.RouteTasks).FieldDictionary;
                        targetChildFields["U_Sequence"].SetValueWithoutValidation(routetTask.U_Sequence);
                        targetChildFields["U_TaskCode"].SetValueWithoutValidation(routetTask.U_TaskCode);
                        targetChildFields["U_TaskName"].SetValueWithoutValidation(routetTask.U_TaskName);
                        targetChildFields["U_Trade"].SetValueWithoutValidation(routetTask.U_Trade);
                        targetChildFields["U_EstimatedDuration"].SetValueWithoutValidation(routetTask.U_EstimatedDuration);
                        targetChildFields["U_PeopleRequired"].SetValueWithoutValidation(routetTask.U_PeopleRequired);

                        // Recorded before the Add, so U_LineNum is read from the row just written
                        // and not from the new empty row that Add makes current.
                        routeTaskLineNumDictioArray.Add(routetTask.U_LineNum, targetMaitenanceOrder.RouteTasks.U_LineNum);
                        targetMaitenanceOrder.RouteTasks.Add();
                    }
                }
            }

            // Route checklists run after the route task loop, in U_Sequence order, with the
            // add-after pattern. Unlike the checklist loops above, the map key is tested in the
            // condition, so a missing parent skips the row instead of throwing.
            foreach (IRouteChecklist routetChecklist in sourceMaitenanceOrder.RouteChecklists.OrderBy(x => x.U_Sequence))
            {
                if (routetChecklist.U_RouteTaskLineNum > 0 && !string.IsNullOrEmpty(routetChecklist.U_CheckCode) && routeTaskLineNumDictioArray.ContainsKey(routetChecklist.U_RouteTaskLineNum))
                {
                    targetMaitenanceOrder.RouteChecklists.SetCurrentLine(targetMaitenanceOrder.RouteChecklists.Count - 1);

                    FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.RouteChecklists).FieldDictionary;
                    // The route task map is filled by the route task loop above, so that loop has
                    // to run first. A route checklist that refers to a route task that was
                    // skipped, either for its code or for a parent missing from the route map, is
                    // not copied.
                    targetChildFields["U_RouteTaskLineNum"].SetValueWithoutValidation(routeTaskLineNumDictioArray[routetChecklist.U_RouteTaskLineNum]);
                    targetChildFields["U_Sequence"].SetValueWithoutValidation(routetChecklist.U_Sequence);
                    targetChildFields["U_CheckCode"].SetValueWithoutValidation(routetChecklist.U_CheckCode);
                    targetChildFields["U_CheckScope"].SetValueWithoutValidation(routetChecklist.U_CheckScope);
                    targetChildFields["U_Type"].SetValueWithoutValidation(routetChecklist.U_Type);
                    targetChildFields["U_RequiredEntry"].SetValueWithoutValidation(routetChecklist.U_RequiredEntry);
                    targetChildFields["U_Done"].SetValueWithoutValidation(routetChecklist.U_Done);
                    targetChildFields["U_MeterType"].SetValueWithoutValidation(routetChecklist.U_MeterType);
                    targetChildFields["U_Findings"].SetValueWithoutValidation(routetChecklist.U_Findings);
                    targetChildFields["U_MICode"].SetValueWithoutValidation(routetChecklist.U_MICode);
                    // Route checklists carry aspect and point type fields in place of the aspect
                    // point ID, method and condition copied for ordinary checklists.
                    targetChildFields["U_Aspect"].SetValueWithoutValidation(routetChecklist.U_Aspect);
                    targetChildFields["U_AspectDescription"].SetValueWithoutValidation(routetChecklist.U_AspectDescription);
                    targetChildFields["U_PointType"].SetValueWithoutValidation(routetChecklist.U_PointType);
                    targetChildFields["U_PointTypeDescription"].SetValueWithoutValidation(routetChecklist.U_PointTypeDescription);
                    targetChildFields["U_FollowUp"].SetValueWithoutValidation(routetChecklist.U_FollowUp);
                    targetChildFields["U_SourceFollowUp"].SetValueWithoutValidation(routetChecklist.U_SourceFollowUp);
                    targetChildFields["U_MemoFollowUp"].SetValueWithoutValidation(routetChecklist.U_MemoFollowUp);
                    targetChildFields["U_Remarks"].SetValueWithoutValidation(routetChecklist.U_Remarks);
                    targetChildFields["U_TemplateMO"].SetValueWithoutValidation(routetChecklist.U_TemplateMO);
                    targetChildFields["U_MainOrderStatus"].SetValueWithoutValidation(routetChecklist.U_MainOrderStatus);
                    targetChildFields["U_MainOrderPriority"].SetValueWithoutValidation(routetChecklist.U_MainOrderPriority);
                    targetMaitenanceOrder.RouteChecklists.Add();
                }
            }

            // Source route materials are taken in stored order. Each needs a positive parent line,
            // an item code and a parent in the route order map, so rows under master orders are
            // skipped; those route order rows already received the loaded order's materials.
            foreach (IRouteMaterial routetMaterial in sourceMaitenanceOrder.RouteMaterials)
            {
                if (routetMaterial.U_MainOrderLineNo > 0 && !string.IsNullOrEmpty(routetMaterial.U_ItemCode))
                {
                    targetMaitenanceOrder.RouteMaterials.SetCurrentLine(targetMaitenanceOrder.RouteMaterials.Count - 1);
                    if (routeMoLineNumDictioArray.ContainsKey(routetMaterial.U_MainOrderLineNo))
                    {
                        if (((ChildBeans)targetMaitenanceOrder.RouteMaterials).IsRowFilled())
                            targetMaitenanceOrder.RouteMaterials.Add();
                        targetMaitenanceOrder.RouteMaterials.U_MainOrderLineNo = routeMoLineNumDictioArray[routetMaterial.U_MainOrderLineNo];

                        FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.RouteMaterials).FieldDictionary;
                        // Here the material list values come from each route row itself, unlike
                        // the master branch, which takes them from the loaded order's header.
                        targetChildFields["U_MaterialListCode"].SetValueWithoutValidation(routetMaterial.U_MaterialListCode);
                        targetChildFields["U_MaterialListDesc"].SetValueWithoutValidation(routetMaterial.U_MaterialListDesc);
                        targetChildFields["U_MaterialListClass"].SetValueWithoutValidation(routetMaterial.U_MaterialListClass);
                        targetChildFields["U_ItemCode"].SetValueWithoutValidation(routetMaterial.U_ItemCode);
                        targetChildFields["U_RevisionCode"].SetValueWithoutValidation(routetMaterial.U_RevisionCode);
                        targetChildFields["U_Quantity"].SetValueWithoutValidation(routetMaterial.U_Quantity);
                        targetChildFields["U_UoM"].SetValueWithoutValidation(routetMaterial.U_UoM);
                        targetChildFields["U_WhsCode"].SetValueWithoutValidation(routetMaterial.U_WhsCode);
                        targetChildFields["U_IssueType"].SetValueWithoutValidation(routetMaterial.U_IssueType);
                        targetMaitenanceOrder.RouteMaterials.Add();
                    }
                }
            }

            // Route tools, the last loop, follow the same rules as route materials: stored order,
            // a parent that was copied as a non-master route order, and check-before plus an Add
            // after the write.
            foreach (IRouteTool routetTool in sourceMaitenanceOrder.RouteTools)
            {
                if (routetTool.U_MainOrderLineNo > 0 && !string.IsNullOrEmpty(routetTool.U_ItemCode))
                {
                    targetMaitenanceOrder.RouteTools.SetCurrentLine(targetMaitenanceOrder.RouteTools.Count - 1);
                    if (routeMoLineNumDictioArray.ContainsKey(routetTool.U_MainOrderLineNo))
                    {
                        if (((ChildBeans)targetMaitenanceOrder.RouteTools).IsRowFilled())
                            targetMaitenanceOrder.RouteTools.Add();
                        targetMaitenanceOrder.RouteTools.U_MainOrderLineNo = routeMoLineNumDictioArray[routetTool.U_MainOrderLineNo];

                        FieldDictionary targetChildFields = ((ChildBeans)targetMaitenanceOrder.RouteTools).FieldDictionary;
                        targetChildFields["U_ItemCode"].SetValueWithoutValidation(routetTool.U_ItemCode);
                        targetChildFields["U_ItemName"].SetValueWithoutValidation(routetTool.U_ItemName);
                        targetChildFields["U_MICode"].SetValueWithoutValidation(routetTool.U_MICode);
                        targetChildFields["U_MIName"].SetValueWithoutValidation(routetTool.U_MIName);
                        targetChildFields["U_SerialNo"].SetValueWithoutValidation(routetTool.U_SerialNo);
                        targetChildFields["U_Description"].SetValueWithoutValidation(routetTool.U_Description);
                        targetChildFields["U_Hours"].SetValueWithoutValidation(routetTool.U_Hours);
                        targetChildFields["U_Quantity"].SetValueWithoutValidation(routetTool.U_Quantity);
                        targetChildFields["U_TotalHours"].SetValueWithoutValidation(routetTool.U_TotalHours);
                        targetChildFields["U_MO"].SetValueWithoutValidation(routetTool.U_MO);
                        targetMaitenanceOrder.RouteTools.Add();
                    }
                }
            }
        }
    }
}
