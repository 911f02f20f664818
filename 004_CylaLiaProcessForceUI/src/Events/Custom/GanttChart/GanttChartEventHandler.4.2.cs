/*
 * Refreshes the Gantt chart on a manufacturing order form after its data loads, and keeps that
 * order's entries in the shared MORTransactionGantt.PlanningData lists in step with what the chart
 * shows. Outside add mode, the order's Gantt data is loaded, and every entry for that DocEntry in
 * the plans, machine, resource and range lists is replaced by it. In add mode, the lists are
 * refilled from the order fetched by key and its routing operations, and MORTransactionGantt then
 * produces the Gantt data. In both cases the chart is cleared and reloaded from XML: preview mode
 * uses the planning layout, and other forms use the transformed layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.CapacityPlanning;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        #region Gantt Chart

        public override void OnFormDataLoadAfter(string FormUID, ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Read-only forms are left as they are. A missing or non-numeric DocEntry in the first
            // DB data source leaves docEntryToShow at 0, which also ends the handler.
            if (form.IsReadOnlyMode())
                return;
            int docEntryToShow = 0;
            try
            {
                DBDataSource source = form.DataSources.DBDataSources.Item(0);
                docEntryToShow = Convert.ToInt32(source.GetValue("DocEntry", 0));
            }
            catch { }

            if (docEntryToShow == 0)
                return;

            // The as-cast yields null when the pfGantt item is not this GanttChart type, and then
            // nothing is loaded.
            var chart = form.Items.Item("pfGantt").Specific as CylaLia.ProcessForce.Gantt.NEW.GanttChart;
            if (chart != null)
            {
                var now = chart.GetResources().Count;

                var preview = form.IsGantPreview();

                CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.GanttData data = null;
                // Outside add mode, data comes from the loader, which receives the inverse of
                // preview. In add mode, data stays null until MORTransactionGantt supplies it at
                // the end of that branch.
                if (!(businessObjectInfo.FormMode == BoFormMode.fm_ADD_MODE))
                    data = Gantt.NEW.GanttChartUtils.LoadGanttDataForManufacturingOrder(docEntryToShow, (!preview));

                if (businessObjectInfo.FormMode == BoFormMode.fm_ADD_MODE)
                {
                    // In add mode, this order's entries in the shared machine and resource lists
                    // and its first entry in the range list are removed before the order's own
                    // values are added again.
                    var curOpr = MORTransactionGantt.PlanningData.resceOp.FirstOrDefault(p => p.BaseEntry == docEntryToShow);
                    if (curOpr != null)
                    {
                        MORTransactionGantt.PlanningData.resceOp.RemoveAll(p => p.BaseEntry == docEntryToShow);
                    }
                    var curRsc = MORTransactionGantt.PlanningData.resreasonsOp.FirstOrDefault(p => p.BaseEntry == docEntryToShow);
                    if (curRsc != null)
                    {
                        MORTransactionGantt.PlanningData.resreasonsOp.RemoveAll(p => p.BaseEntry == docEntryToShow);
                    }
                    var dateRange = MORTransactionGantt.PlanningData.planningRange.FirstOrDefault(p => p.DocEntry == docEntryToShow);
                    if (dateRange != null)
                    {
                        MORTransactionGantt.PlanningData.planningRange.Remove(dateRange);
                    }


                    // The order is loaded by key; if it is not found, no date range is added, and
                    // the routing loop below is skipped.
                    var mor = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.GetByKey(Connection.ConnectionHolder.GetCompany(), ObjectTypes.DORBEFEN_OMOR.Value(), docEntryToShow, null) as IManufacturingOrder;
                    if (mor != null)
                    {
                        // The new range takes the order's planned start and end dates, replacing
                        // any range removed above.
                        dateRange = new Gantt.NEW.Data.Gantt.Tasks.ExchangeData.DocumentPlanningRange();
                        dateRange.DocEntry = mor.DocEntry;
                        dateRange.StartDate = mor.U_PlndStDate;
                        dateRange.EndDate = mor.U_PlndEdDate;
                        MORTransactionGantt.PlanningData.planningRange.Add(dateRange);

                    }

                    if (mor != null)
                    foreach (IManufacturingOrderRoutingOperations routOp in mor.RoutingOperations)
                    {
                        // Only filled, machine-type resource rows that are not yet listed are
                        // added; a row counts as listed when an entry has the same LineNum and
                        // BaseEntry. Example: if resceOp holds LineNum 2 with BaseEntry 15, that
                        // row of order 15 is skipped.
                        foreach (var item in routOp.RoutingOperationResources.Where(p => ((ManufacturingOrderRoutingOperationResources)p).IsRowFilled() && p.U_RscType == ResourceType.Machine
                                && !MORTransactionGantt.PlanningData.resceOp.Any(l => l.LineNum == p.U_LineNum && l.BaseEntry == p.DocEntry)))
                        {

                            var data2 = new Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderResources();
                            data2.LineNum = (int)item.U_LineNum;
                            data2.BaseEntry = item.DocEntry;
                            data2.Resource = item.U_ResCode;
                            data2.SetupTime = item.U_SetupTime;
                            data2.UnitCapacityPre = item.U_UnitCapPre;
                            data2.MachTime = item.U_MchTime;
                            data2.Quantity = Convert.ToDouble(item.U_PlndQty);

                            data2.ProdProcBaseEntry = item.U_PrcBaseLine;

                            MORTransactionGantt.PlanningData.resceOp.Add(data2);
                        }
                        // Resource-type rows go to resreasonsOp with the same filter and field
                        // mapping as the machine rows.
                        foreach (var item in routOp.RoutingOperationResources.Where(p => ((ManufacturingOrderRoutingOperationResources)p).IsRowFilled()
                            && p.U_RscType == ResourceType.Resource
                            && !MORTransactionGantt.PlanningData.resreasonsOp.Any(l => l.LineNum == p.U_LineNum && l.BaseEntry == p.DocEntry)))
                        {
                            var data2 = new Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderResources();
                            data2.LineNum = (int)item.U_LineNum;
                            data2.BaseEntry = item.DocEntry;
                            data2.Resource = item.U_ResCode;
                            data2.SetupTime = item.U_SetupTime;
                            data2.UnitCapacityPre = item.U_UnitCapPre;
                            data2.MachTime = item.U_MchTime;
                            data2.Quantity = Convert.ToDouble(item.U_PlndQty);

                            data2.ProdProcBaseEntry = item.U_PrcBaseLine;

                            MORTransactionGantt.PlanningData.resreasonsOp.Add(data2);
                        }
                        MORTransactionGantt.PlanningData.resreasonsOp.AddRange(routOp.RoutingOperationResources.Where(p => ((ManufacturingOrderRoutingOperationResources)p).IsRowFilled() && p.U_RscType == ResourceType.Resource &&
                            !MORTransactionGantt.PlanningData.resreasonsOp.Any(l => l.LineNum == p.U_LineNum && l.BaseEntry == p.DocEntry)).Select(p => new Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderResources()
                        {
                            LineNum = (int)p.U_LineNum,
                            BaseEntry = p.DocEntry,
                            Resource = p.U_ResCode,
                            SetupTime = p.U_SetupTime,
                            UnitCapacityPre = p.U_UnitCapPre,
                            MachTime = p.U_MchTime,

                            ProdProcBaseEntry = p.U_PrcBaseLine,

                            Quantity = Convert.ToDouble(p.U_PlndQty)
                        }));
                        // The routing operation's catalogue record supplies the description and
                        // ID. They are copied onto the plan entry whose order, line (LineNr equal
                        // to LineId) and operation code all match, and nothing changes when no
                        // plan entry matches.
                        var opr = CylaLia.ProcessForce.API.Util.ItemsCatalogGetter.GetOperation(routOp.U_RtgOprCode);

                        var planning = MORTransactionGantt.PlanningData.plans.FirstOrDefault(p => p.BaseEntry == docEntryToShow && p.LineNr == routOp.LineId && p.OperationInfo.OperationCode == opr.OperationCode);

                        if (planning != null)
                        {
                            planning.OperationInfo.Description = opr.Description;
                            planning.OperationInfo.OperationID = opr.OperationID;
                        }
                    }
                    // Called after the lists are filled for this order; GetPlanningData then
                    // supplies the data drawn below.
                    MORTransactionGantt.CreatePlanningtData(docEntryToShow);
                    data = MORTransactionGantt.GetPlanningData();

                }
                else
                {
                    //Reset
                    MORTransactionGantt.PlanningData.resceOp.RemoveAll(p => p.BaseEntry == docEntryToShow);
                    //Reset
                    MORTransactionGantt.PlanningData.resreasonsOp.RemoveAll(p => p.BaseEntry == docEntryToShow);

                    // All of this order's entries are dropped from the four lists before the
                    // loaded data is added, so the lists keep a single copy per order across
                    // reloads. Activities and resources go into plans, machines into resceOp,
                    // resource rows into resreasonsOp and date ranges into planningRange.
                    MORTransactionGantt.PlanningData.planningRange.RemoveAll(p => p.DocEntry == docEntryToShow);
                    //Remove
                    MORTransactionGantt.PlanningData.plans.RemoveAll(p => p.BaseEntry == docEntryToShow);
                    //Reset

                    MORTransactionGantt.PlanningData.plans.AddRange(data.activitiesList);
                    MORTransactionGantt.PlanningData.plans.AddRange(data.resourcesList);
                    MORTransactionGantt.PlanningData.resceOp.AddRange(data.resourcesMachinesList);
                    MORTransactionGantt.PlanningData.resreasonsOp.AddRange(data.resourcesResourcesList);
                    MORTransactionGantt.PlanningData.planningRange.AddRange(data.dateRanges);
                }



                SetBubbleEvent(true);

                // Clear runs before each load, so the previous content is removed first.
                chart.Clear();
                if (preview)
                    chart.LoadFromXml(Gantt.NEW.GanttChartUtils.GeneratePlanningData(data));
                else
                    chart.LoadFromXml(CylaLia.ProcessForce.Gantt.NEW.Data.Transform.TransformData.TransformGanttData(data));

                // The calling thread blocks for 50 ms between loading the XML and refreshing the
                // chart.
                System.Threading.Thread.Sleep(50);
                chart.Refresh();
            }

        }
        #endregion Fixed Data for planning 

    }



}
