/*
 * Builds the list of planned items that the resource planning panel shows for one resource, and
 * keeps the panel's column headers and each task's additional data in step with that list. All
 * three builders share one layout loop. When the resource has no applied planning order, they walk
 * its task items in order and insert a TimePeriod gap item wherever two consecutive tasks are at
 * least one minute apart. They stack the items vertically by adding each item's height plus one to
 * a running top, and that total becomes PanelHeight. SetResourceForDrag and CSetResourceForDrag
 * rebuild Tasks and CTasks during a drag while keeping the dragged item in place.
 * OnChangedSelectedResource rebuilds into a fresh list, drops zero-length gaps, and publishes the
 * result to CTasks, ResourceTasks and AllResourceTasks. Every builder resets ColorPallete and
 * passes each item through PrepareColorPallete.
 */
using CylaLia.Core;
using CylaLia.Core.Interfaces;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.WPF.BaseClasses;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Constants.Tables;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.ExtendedClasses;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using ResourcePlanning = CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.Service;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using DlhSoft.HierarchicalData;
using DlhSoft.ProjectData.GanttChart.Controls;
using DlhSoft.ProjectData.PertChart.LightWPF.Controls;
using DlhSoft.Windows.Data;
using DlhSoft.Windows.Data.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StructureMap.Query;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Task = System.Threading.Tasks.Task;
using TaskItem = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class ResourcePlanningModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds Tasks for inrsc while a drag is in progress: items flagged IsDragging survive
        /// and all others are replaced. It goes ahead when a chart resource wraps inrsc, or when
        /// none does but the current DlhResource has no assignments. Otherwise it clears
        /// ChartModel.ResourceCode and the backing field _DlhResource and leaves Tasks unchanged.
        /// </summary>
        internal void SetResourceForDrag(Resources.Resource inrsc)
        {
            // A new map is created, so PrepareColorPallete starts empty for this resource instead
            // of adding to the previous resource's colours.
            ColorPallete = new Dictionary<string, int>();
            // The match compares the wrapped Item with inrsc by reference.
            var RscInDlhModel = Model.ResourceManager.Resources.FirstOrDefault(p => p.Item == inrsc);
            // When RscInDlhModel is null, the check reads DlhResource.Assignments only if
            // DlhResource is set.
            if (RscInDlhModel != null || (DlhResource != null && !DlhResource.Assignments.Any()))
            {
                PFResource = inrsc;
                // In the no-assignments case RscInDlhModel is null, so DlhResource becomes null
                // here.
                DlhResource = RscInDlhModel;
                ResourcePlanning.PlannedItem onlytask = null;

                DlhResource = RscInDlhModel;
                ChartModel.ResourceCode = new ResourceChartSelectionItem() { Code = PFResource.ResourceCode, IsResource = true, Name = PFResource.ResourceName };
                if (this.Tasks == null)
                {
                    this.Tasks = new ObservableCollection<PlannedItem>();
                }
                else
                {

                    // ToArray takes a snapshot first, because removing from the collection while
                    // enumerating it directly would throw.
                    foreach (var i in (this.Tasks.Where(p => !p.IsDragging)).ToArray())
                    {
                        this.Tasks.Remove(i);
                    }

                    // After the removals only dragging items remain, so the first of them is
                    // treated as the dragged item.
                    onlytask = this.Tasks.FirstOrDefault();
                }
                // With an applied planning order, PlanningItems are used as they stand: no gaps
                // are computed and neither Top nor PanelHeight is recalculated. The dragged item
                // is excluded by reference so it is not added twice.
                if (PFResource.PlanningOrderApplied) //draging only task
                {
                    foreach (var item in PFResource.PlanningItems.Where(p => p != onlytask))
                    {
                        PrepareColorPallete(item);
                        this.Tasks.Add(item);
                        // Each added item is followed by moving the dragged item to the end, so
                        // the item being dragged always stays last in Tasks. If onlytask is null
                        // or not in the list, IndexOf gives -1 and no move is made.
                        var indexFrom = this.Tasks.IndexOf(onlytask);
                        var indexTo = this.Tasks.Count - 1;
                        if (indexFrom >= 0) this.Tasks.Move(indexFrom, indexTo);
                    }
                }
                else
                {
                    TaskItem previous = null; //at start
                    // When no task items come back, Tasks keeps only the dragged item, if there is
                    // one.
                    var dlhTasks = GetTaskItems(RscInDlhModel);
                    if (dlhTasks == null) return;
                    // The first gap or task is placed below the height of the first item in Tasks,
                    // which is the dragged one at this point. If Tasks is empty, the layout starts at 0.
                    var top = Tasks.Any() ? GetPlannedItemHeight(Tasks.First()) : 0;
                    foreach (var dlhTask in dlhTasks.Where(p => onlytask == null || p != onlytask.Item))
                    {
                        if (previous != null)
                        {
                            // Example: the previous task finishes at 10:00 and this one starts at
                            // 10:45, so delta is 45 minutes and a 45-minute gap item goes in
                            // before this task. A delta under one minute, including a negative one
                            // from overlapping tasks, adds no gap.
                            var delta = dlhTask.Start - previous.Finish;
                            if (delta >= TimeSpan.FromMinutes(1)) //time interval
                            {
                                // Gap items get Position -1, while task items get an index taken
                                // from Tasks.
                                var pi = new ResourcePlanning.PlannedItem() { Item = null, ItemType = ResourcePlanning.PlannedItemType.TimePeriod, Duration = delta, Position = -1, IsDragging = false };
                                pi.SetLeft();
                                if (pi.Top != top) pi.Top = top;
                                // Each item takes its height plus one unit of spacing. Example: if
                                // the dragged item is 30 high, a gap 20 high sits at 30 and top
                                // becomes 51; a task 40 high then sits at 51 and top becomes 92.
                                top += GetPlannedItemHeight(pi) + 1;
                                // PanelHeight is written after every placed item, so it always
                                // equals the bottom of the last item laid out.
                                PanelHeight = top;
                                // color pallete from task
                                PrepareColorPallete(pi);
                                this.Tasks.Add(pi);
                            }
                        }

                        // Position is Tasks.Count before the add, which is the index the item
                        // first gets. Moving the dragged item to the end afterwards can shift that
                        // index.
                        var item = new ResourcePlanning.PlannedItem()
                        {
                            Item = dlhTask,
                            Task = GetTask(RscInDlhModel, dlhTask),
                            Position = this.Tasks.Count,
                            ItemType = ResourcePlanning.PlannedItemType.Task,
                            IsDragging = false
                        };
                        item.SetLeft();
                        if (item.Top != top) item.Top = top;
                        top += GetPlannedItemHeight(item) + 1;
                        PanelHeight = top;
                        // color pallete from task
                        PrepareColorPallete(item);
                        this.Tasks.Add(item);
                        var indexFrom = this.Tasks.IndexOf(onlytask);
                        var indexTo = this.Tasks.Count - 1;
                        if (indexFrom >= 0) this.Tasks.Move(indexFrom, indexTo);


                        // Only real tasks become previous, so each gap is measured from one task's
                        // finish to the next task's start. Because the dragged task is filtered
                        // out, the gap after it is measured from the task before it.
                        previous = dlhTask;
                    }
                }
            }
            else
            {
                // No matching chart resource and assignments still present: the chart selection is
                // cleared.
                ChartModel.ResourceCode = null;
                _DlhResource = null;
            }
        }
        /// <summary>
        /// Does the same rebuild as SetResourceForDrag but into CTasks, whose children wrap each
        /// PlannedItem in a BaseVisualChild, and it also rebuilds the column headers. DataLoading
        /// stays true for the whole run and is cleared in the finally block, even on an early
        /// return or an exception.
        /// </summary>
        internal void CSetResourceForDrag(Resources.Resource inrsc)
        {
            try
            {
                DataLoading = true;
                ColorPallete = new Dictionary<string, int>();
                var RscInDlhModel = Model.ResourceManager.Resources.FirstOrDefault(p => p.Item == inrsc);
                // Unlike SetResourceForDrag, this also checks Assignments for null before calling
                // Any.
                if (RscInDlhModel != null || (DlhResource != null && DlhResource.Assignments != null && !DlhResource.Assignments.Any()))
                {
                    PFResource = inrsc;
                    DlhResource = RscInDlhModel;
                    // UpdateColumns has to run after PFResource is assigned, because it reads that
                    // resource's InfoActive flags and Linfo titles.
                    UpdateColumns();
                    ResourcePlanning.PlannedItem onlytask = null;

                    DlhResource = RscInDlhModel;
                    ChartModel.ResourceCode = new ResourceChartSelectionItem() { Code = PFResource.ResourceCode, IsResource = true, Name = PFResource.ResourceName };
                    if (CTasks == null)
                    {
                        CTasks = new ObservableCollection<IVirtualChild>();
                    }
                    else
                    {

                        // This assumes every child's Data is a PlannedItem, because IsDragging is
                        // read through the cast.
                        foreach (var i in (this.CTasks.Where(p => !((p.Data as PlannedItem).IsDragging))).ToArray())
                        {
                            CTasks.Remove(i);
                        }

                        // Only non-dragging children were removed, so the first remaining child is
                        // the dragged one if one exists. FirstOrDefault returns null on an empty
                        // list, and onlytask then stays null.
                        onlytask = this.CTasks.FirstOrDefault()?.Data as PlannedItem;
                    }
                    // The planning-order branch inserts no gaps and returns straight away.
                    // DataLoading is still reset by the finally block.
                    if (PFResource.PlanningOrderApplied) //draging only task
                    {
                        foreach (var item in PFResource.PlanningItems.Where(p => p != onlytask))
                        {
                            PrepareColorPallete(item);
                            // Inserting at Count - 1 instead of appending keeps the child that was
                            // last at the time of each insert in last place. Example: from
                            // [dragged], A goes in at 0 to give [A, dragged], then B goes in at 1
                            // to give [A, B, dragged]. On an empty list, index 0 is a plain
                            // append.
                            var index = CTasks.Count == 0 ? 0 : CTasks.Count - 1;
                            CTasks.Insert(index, new BaseVisualChild(item));
                        }
                        return;
                    }
                    {
                        TaskItem previous = null; //at start
                        var dlhTasks = GetTaskItems(RscInDlhModel);
                        if (dlhTasks == null) return;
                        // The layout starts below the dragged child's height, or at 0 when CTasks
                        // is empty.
                        var top = CTasks.Any() ? GetPlannedItemHeight(CTasks.First().Data as PlannedItem) : 0;
                        // The dragged task is left out here because it is already in CTasks. This
                        // reads onlytask.Item only when onlytask is set.
                        foreach (var dlhTask in dlhTasks.Where(p => onlytask == null || p != onlytask.Item))
                        {
                            if (previous != null)
                            {
                                var delta = dlhTask.Start - previous.Finish;
                                if (delta >= TimeSpan.FromMinutes(1)) //time interval
                                {
                                    var pi = new ResourcePlanning.PlannedItem() { Item = null, ItemType = ResourcePlanning.PlannedItemType.TimePeriod, Duration = delta, Position = -1, IsDragging = false };
                                    pi.SetLeft();
                                    if (pi.Top != top) pi.Top = top;
                                    top += GetPlannedItemHeight(pi) + 1;
                                    PanelHeight = top;
                                    // color pallete from task
                                    PrepareColorPallete(pi);
                                    // Gap children are appended with Add, while task children are
                                    // inserted before the current last child.
                                    CTasks.Add(new BaseVisualChild(pi));
                                }
                            }

                            var item = new ResourcePlanning.PlannedItem()
                            {
                                Item = dlhTask,
                                Task = GetTask(RscInDlhModel, dlhTask),
                                Position = CTasks.Count,
                                ItemType = ResourcePlanning.PlannedItemType.Task,
                                IsDragging = false
                            };
                            item.SetLeft();
                            if (item.Top != top) item.Top = top;
                            top += GetPlannedItemHeight(item) + 1;
                            PanelHeight = top;
                            // color pallete from task
                            PrepareColorPallete(item);
                            // Uses the same insert-before-last rule as the planning-order branch.
                            var index = CTasks.Count == 0 ? 0 : CTasks.Count - 1;
                            CTasks.Insert(index, new BaseVisualChild(item));

                            previous = dlhTask;
                        }
                    }
                }
                else
                {
                    // Same fallback as in SetResourceForDrag: the chart selection and the backing
                    // resource field are cleared.
                    ChartModel.ResourceCode = null;
                    _DlhResource = null;
                }
            }
            finally
            {
                // Clearing the flag here covers the early returns and any exception thrown inside
                // the try.
                DataLoading = false;
            }
        }

        /// <summary>
        /// Rebuilds the header list in a fixed order. There are 13 fixed columns: ten leading ones,
        /// then Freeze, Lock and a trailing 110-wide one. Up to eight optional info columns sit
        /// between the leading ten and Freeze, giving 13 to 21 columns in total. The list is
        /// cleared rather than replaced when it already exists, so the same collection instance
        /// keeps raising its change notifications.
        /// </summary>
        private void UpdateColumns()
        {
            if (Columns == null)
            {
                Columns = new ObservableCollection<ColumnInfo>();
            }
            Columns.Clear();

            Columns.Add(new ColumnInfo()
            {
                Description = "  ",
                Width = 15d,
            });

            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                Width = 80d
            });

            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemCode"),
                Width = 120d,
            });

            Columns.Add(new ColumnInfo()
            {
                Description = "",
                Width = 40d,
            });
            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_OrderQuantity"),
                Width = 120d,
            });
            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_GANTTChartRscQuantity"),
                Width = 120d,
            });
            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_STATUS_FIELD"),
                Width = 120d,
            });

            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN__Duration"),
                Width = 120d,
            });

            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_Gant_Effort"),
                Width = 120d,
            });

            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_Gant_SetupEffort"),
                Width = 120d,
            });

            // Each InfoActive flag adds one 120-wide column titled with the resource's matching
            // Linfo text, in order 1 to 8.
            if (PFResource.InfoActive1)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo1,
                    Width = 120d,
                });
            }

            if (PFResource.InfoActive2)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo2,
                    Width = 120d,
                });
            }

            if (PFResource.InfoActive3)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo3,
                    Width = 120d,
                });
            }

            if (PFResource.InfoActive4)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo4,
                    Width = 120d,
                });
            }

            if (PFResource.InfoActive5)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo5,
                    Width = 120d,
                });
            }

            if (PFResource.InfoActive6)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo6,
                    Width = 120d,
                });
            }

            if (PFResource.InfoActive7)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo7,
                    Width = 120d,
                });
            }

            if (PFResource.InfoActive8)
            {
                Columns.Add(new ColumnInfo()
                {
                    Description = PFResource.Linfo8,
                    Width = 120d,
                });
            }

            // Freeze and Lock always follow the optional info columns.
            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN_GANTTFreeze"),
                Width = 80d,
            });

            Columns.Add(new ColumnInfo()
            {
                Description = Translation.GetTranslatedMessage("DORBEFEN__Lock"),
                Width = 80d,
            });

            Columns.Add(new ColumnInfo()
            {
                Description = "",
                Width = 110d
            });
        }

        /// <summary>
        /// Rebuilds the panel for PFResource from scratch and does nothing when PFResource is null.
        /// Items are first collected in tempList, then checked for overload, cleared of zero-length
        /// gaps, and finally published in one step.
        /// </summary>
        private void OnChangedSelectedResource()
        {
            if (PFResource == null) return;

            // Saved column settings for the resource code are copied in only when the resource has
            // none of its own, so existing settings are kept.
            if(PFResource.ColumnsCollection == null || PFResource.ColumnsCollection.Count == 0)
            {
                if (Model.ColumnSettingsDictionary != null
                    && Model.ColumnSettingsDictionary.ContainsKey(PFResource.ResourceCode))
                {
                    // The stored list's elements are copied into a new collection, so later
                    // changes to ColumnsCollection do not change the dictionary's list.
                    PFResource.ColumnsCollection = new ObservableCollection<ResourceColumnElem>(Model.ColumnSettingsDictionary[PFResource.ResourceCode]);
                }

            }

            ColorPallete = new Dictionary<string, int>();
            var mode = Mode== Behaviour.Normal;

            List<ResourcePlanning.PlannedItem> tempList = new List<ResourcePlanning.PlannedItem>();
            // The lookup runs on the resource manager's dispatcher at Background priority. Invoke
            // waits for the result, so RscInDlhModel is ready on the next line.
            var RscInDlhModel = (Resource)Model.ResourceManager.Dispatcher.Invoke(DispatcherPriority.Background, new ReturnDelegate(() =>
            {
                return Model.ResourceManager.Resources.FirstOrDefault(p => p.Item == PFResource);
            }));
            double top = 0;
            // In Normal mode the alternative tools, alternative resources and selected task are
            // cleared, and the columns are rebuilt before any items are built.
            if (mode)
            {
                CleanAlternativeTools();
                AlternativeResources = null;
                SelectedTask = null;
                UpdateColumns();
            }
            if (RscInDlhModel != null || (DlhResource != null && DlhResource.Assignments != null && !DlhResource.Assignments.Any()))
            {
                DlhResource = RscInDlhModel;
                ResourcePlanning.PlannedItem onlytask = null;
                // Both branches start from a new collection. On a repeat call the selection is
                // also cleared, so items selected for the previous resource do not carry over.
                if (_TempCTasks == null)
                {
                    _TempCTasks = new ObservableCollection<IVirtualChild>();
                }
                else
                {
                    _TempCTasks = new ObservableCollection<IVirtualChild>();
                    SelectedItems.Clear();
                }
                // Planning-order items are taken as they are. Their heights are only summed into
                // top, and each item's own Top is not set here.
                if (PFResource.PlanningOrderApplied)
                {
                    foreach (var item in PFResource.PlanningItems)
                    {
                        top += GetPlannedItemHeight(item) + 1;
                        PrepareColorPallete(item);
                        tempList.Add(item);
                    }
                }
                else
                {
                    TaskItem previous = null; //at start
                    var dlhTasks = GetTaskItems(RscInDlhModel);
                    // With no task items, the chart selection and CTasks are cleared, but the
                    // method carries on. CTasks is then replaced by the empty new collection, and
                    // ResourceCode is set again at the end.
                    if (dlhTasks == null)
                    {
                        ChartModel.ResourceCode = null;
                        _DlhResource = null;
                        if (CTasks != null)
                        {
                            CTasks.Clear();
                        }
                    }
                    else
                    {


                        foreach (var dlhTask in dlhTasks)
                        {
                            // Inactive manufacturing-order resources are skipped before previous
                            // is updated, so the next gap is measured across them.
                            if (dlhTask.ExchangeData != null && dlhTask.ExchangeData is ManufacturingOrderResources res && !res.Active) continue;
                            if (previous != null)
                            {
                                var delta = dlhTask.Start - previous.Finish;
                                if (delta >= TimeSpan.FromMinutes(1)) //time interval
                                {
                                    var pi = new ResourcePlanning.PlannedItem() { Item = null, ItemType = ResourcePlanning.PlannedItemType.TimePeriod, Duration = delta, Position = -1, IsDragging = false };
                                    pi.SetLeft();
                                    if (pi.Top != top) pi.Top = top;
                                    top += GetPlannedItemHeight(pi) + 1;

                                    // color pallete from task
                                    PrepareColorPallete(pi);
                                    tempList.Add(pi);
                                }
                            }

                            var item = new ResourcePlanning.PlannedItem()
                            {
                                Item = dlhTask,
                                Task = RscInDlhModel.Dispatcher.Invoke(DispatcherPriority.Send, new GetTaskDelegate(GetTask), RscInDlhModel, dlhTask) as DlhSoft.Windows.Data.Task,
                                Position = _TempCTasks.Count + tempList.Count,
                                ItemType = ResourcePlanning.PlannedItemType.Task,
                                IsDragging = false
                            };
                            // Additional task data is copied only when the exchange data is a
                            // ManufacturingOrderResources.
                            if (dlhTask != null && dlhTask.ExchangeData != null && dlhTask.ExchangeData is ManufacturingOrderResources)
                            {
                                item.AdditionalTaskData = (dlhTask.ExchangeData as ManufacturingOrderResources).AdditionalTaskData;
                            };
                            item.SetLeft();
                            if (item.Top != top) item.Top = top;
                            top += GetPlannedItemHeight(item) + 1;
                            // color pallete from task
                            PrepareColorPallete(item);
                            if (Mode != Behaviour.Drag || onlytask == null || onlytask.Item != dlhTask)
                            {
                                tempList.Add(item);
                            }


                            // As in the drag builders, only tasks become previous; gap items never
                            // do.
                            previous = dlhTask;

                        }
                    }
                }


            }
            else
            {
                // No usable chart resource: the current CTasks is emptied before the empty result
                // is published below.
                ChartModel.ResourceCode = null;
                _DlhResource = null;
                if (CTasks != null)
                {
                    CTasks.Clear();
                }
            }
            // PanelHeight is set once here from the summed heights, while the drag builders update
            // it after each item. If no items were built, it is 0.
            PanelHeight = top;

            // The overload check sees the full list, including any zero-length gaps that are
            // removed next.
            CheckOverLoad(tempList);
            RemoveDurationZeroGaps(ref tempList);
            foreach (var tl in tempList)
            {
                // Each remaining item is wrapped for the virtualizing panel in the same order as
                // tempList.
                _TempCTasks.Add(new BaseVisualChild(tl));
            }
            // ResourceTasks and AllResourceTasks are separate collections that hold the same item
            // objects.
            ResourceTasks = new ObservableCollection<ResourcePlanning.PlannedItem>(tempList);
            AllResourceTasks = new ObservableCollection<ResourcePlanning.PlannedItem>(tempList);
            // CTasks is replaced as a whole instead of being edited in place, so anything bound to
            // it gets the finished list in a single change.
            CTasks = _TempCTasks;
            // The current search phrase is applied again to the new item lists.
            OnSerchPhraseChanged();
            ChartModel.ResourceCode = new ResourceChartSelectionItem() { Code = PFResource.ResourceCode, IsResource = true, Name = PFResource.ResourceName };
        }


        /// <summary>
        /// Removes TimePeriod items whose Duration is exactly zero. It collects their indexes first
        /// and removes from the highest down, so each removal leaves the indexes still to be
        /// removed valid. Example: with zero gaps at 1 and 4, index 4 is removed and then index 1.
        /// A null or empty list is left as it is.
        /// </summary>
        private void RemoveDurationZeroGaps(ref List<PlannedItem> tempList)
        {
            List<int> idxList = new List<int>();
            if (tempList != null && tempList.Count > 0)
            {
                for (int idx = 0; idx < tempList.Count; idx++)
                {
                    if (tempList[idx].ItemType == PlannedItemType.TimePeriod
                        && tempList[idx].Duration == TimeSpan.Zero)
                    {
                        idxList.Add(idx);
                    }
                }

                foreach (var idxToRemove in idxList.OrderByDescending(p => p))
                {
                    tempList.RemoveAt(idxToRemove);
                }
            }
        }

        /// <summary>
        /// Rebuilds only in Normal mode; in any other mode the call does nothing. All the work is
        /// done before the returned task completes.
        /// </summary>
        internal async Task OnSelectedResourceChanged()
        {
            if (Mode == Behaviour.Normal)
            {
                OnChangedSelectedResource();
            }
        }

        /// <summary>
        /// Sets data on every Task-type item in AllResourceTasks and ResourceTasks whose Item is
        /// taskItem. When a dispatcher is available the update is queued with BeginInvoke, so this
        /// method returns before the items change; otherwise the update runs inline. The catch only
        /// sees errors raised while queuing, or while running inline.
        /// </summary>
        internal void PushAdditionalTaskData(IPFTaskItem taskItem, List<AdditionalTaskDataElem> data)
        {
            try
            {

                Action action = () =>
                {
                    // Either list may still be null before the first rebuild, and a null list is
                    // skipped.
                    var lstCollection = new[] { AllResourceTasks, ResourceTasks };
                    foreach (var lst in lstCollection)
                    {
                        if (lst != null)
                        {
                            foreach (var item in lst.Where(p => p.ItemType == ResourcePlanning.PlannedItemType.Task && p.Item == taskItem))
                            {
                                item.AdditionalTaskData = data;
                            }
                        }
                    }
                };
                var dispatch = this.Model?.ResourceManager?.Dispatcher;
                if (dispatch != null)
                {
                    dispatch?.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        /// <summary>
        /// Replaces FilterList with one filter per visible column other than TaskInfo, each holding
        /// the values GetAvailableValuesForColumns returns for that column. This requires
        /// PFResource and its ColumnsCollection to be set.
        /// </summary>
        private void InitFilters()
        {
            FilterList = new ObservableCollection<RscPanelFilterElem>();
            foreach (var c in PFResource.ColumnsCollection.Where(c => c.IsVisible && c.ColumnName != "TaskInfo"))
            {
                var availableValues = GetAvailableValuesForColumns(c.ColumnName);
                FilterList.Add(new RscPanelFilterElem()
                {
                    Field = c.ColumnName,
                    AvailableValues = availableValues
                });
            }
        }
    }
}
