/*
 * Turns one of three kinds of relation records into PertChartItem nodes joined by predecessor
 * edges. A constructor fills one source list. Convert picks the first non-null list and runs the
 * matching pass. Each pass first wraps every record in an item whose Tag holds that record. It
 * then scans all items for each predecessor key and adds a PredecessorItem pointing at every item
 * whose record identifier equals the key. Results collect in Items, which callers read after
 * Convert.
 */
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using DlhSoft.Windows.Controls.Pert;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Logic
{
    class PertDataConverter
    {
        public List<PertData> BatchTraceabilityData { get; private set; }
        public List<OperationData> OperationRelationsyData { get; private set; }
        public List<MORRelationData> MorRelationsDatas { get; private set; }
        public ObservableCollection<PertChartItem> Items { get; private set; }

        /// <summary>
        /// Leaves BatchTraceabilityData as an empty list, so Convert takes the batch branch and
        /// produces no items.
        /// </summary>
        public PertDataConverter()
        {
            BatchTraceabilityData = new List<PertData>();
            Items = new ObservableCollection<PertChartItem>();
        }

        /// <summary>
        /// The array is copied into a new list; a null array makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public PertDataConverter(PertData[] data)
        {
            BatchTraceabilityData = new List<PertData>(data);
            Items = new ObservableCollection<PertChartItem>();
        }
        public PertDataConverter(OperationData[] data)
        {
            OperationRelationsyData = new List<OperationData>(data);
            Items = new ObservableCollection<PertChartItem>();
        }
        public PertDataConverter(MORRelationData[] data)
        {
            MorRelationsDatas = new List<MORRelationData>(data);
            Items = new ObservableCollection<PertChartItem>();
        }


        /// <summary>
        /// Only one branch runs, tried in the order batch, operation, then order relations. Items
        /// is never cleared, so calling Convert twice appends a second set of nodes.
        /// </summary>
        public void Convert()
        {
            if (BatchTraceabilityData != null) 
            BatchTreacebilityConvert();
            else if(OperationRelationsyData!=null)
            OperationRelationConvert();
            else if(MorRelationsDatas!=null)
            MorRelationsConvert();

        }

        /// <summary>
        /// All nodes are created before any linking, so a predecessor is found whatever its
        /// position in the input. A match compares MorDocEntry's string form with the predecessor's
        /// DocEntry: MorDocEntry 42 matches "42" but not " 42". The predecessor's Quantity becomes
        /// the edge text. The cost grows as items × predecessors × items.
        /// </summary>
        private void MorRelationsConvert()
        {
            foreach (var orderRelation in MorRelationsDatas)
            {
                PertChartItem temp = new PertChartItem();
                temp.Tag = orderRelation;
                Items.Add(temp);
            }
            foreach (PertChartItem item in Items)
            {
                foreach (Predacessor p in (item.Tag as MORRelationData).Predacessords)
                {
                    // Null or empty DocEntry values are skipped rather than matched.
                    if (!string.IsNullOrEmpty(p.DocEntry))
                    {
                        foreach (PertChartItem i in Items)
                        {
                            // Every item that matches gets an edge, so duplicate doc entries give
                            // duplicate edges, and a key with no match adds nothing.
                            if ((i.Tag as MORRelationData).MorDocEntry.ToString() == p.DocEntry)
                            {
                                PredecessorItem newItem = new PredecessorItem();
                                newItem.Item = i;
                                newItem.DisplayedText = p.Quantity;
                                item.Predecessors.Add(newItem);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Uses the same two-pass scheme, keyed on OperationData.ID against the predecessor id
        /// strings, and sets no edge text.
        /// </summary>
        private void OperationRelationConvert()
        {
            foreach (var bt in OperationRelationsyData)
            {
                PertChartItem temp = new PertChartItem();
                temp.Tag = bt;
                Items.Add(temp);
            }

            foreach (PertChartItem item in Items)
            {
                foreach (string p in (item.Tag as OperationData).Predacessords)
                {
                    if (!string.IsNullOrEmpty(p))
                    {
                        foreach (PertChartItem i in Items)
                        {
                            if ((i.Tag as OperationData).ID == p)
                            {
                                PredecessorItem newItem = new PredecessorItem();
                                newItem.Item = i;
                                item.Predecessors.Add(newItem);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same two-pass scheme, matching PertData.Id against each non-empty entry of
        /// PredecessorId.
        /// </summary>
        private void BatchTreacebilityConvert()
        {
            foreach (var bt in BatchTraceabilityData)
            {
                PertChartItem temp = new PertChartItem();
                temp.Tag = bt;
                Items.Add(temp);
            }

            foreach (PertChartItem item in Items)
            {
                foreach (string p in (item.Tag as PertData).PredecessorId)
                {
                    if (!string.IsNullOrEmpty(p))
                    {
                        foreach (PertChartItem i in Items)
                        {
                            if ((i.Tag as PertData).Id == p)
                            {
                                PredecessorItem newItem = new PredecessorItem();
                                newItem.Item = i;
                                item.Predecessors.Add(newItem);
                            }
                        }
                    }
                }
            }
        }
    }
}
