using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.API.Scheduling
{
    /// <summary>
    /// The manufacturing orders given to one scheduling run (written from its callers): the orders
    /// are added one by one, then each is tied to its parent order among them and the list is
    /// sorted so that a parent comes before its suborders.
    /// </summary>
    public partial class MultiScheduleParameters
    {
        private readonly string token;

        public MultiScheduleParameters(string token)
        {
            this.token = token;
        }

        public List<IManufacturingOrder> InputList { get; set; } = new List<IManufacturingOrder>();

        public void Add(IManufacturingOrder mor)
        {
            InputList.Add(mor);
        }

        /// <summary>Each order's parents are the orders of the list its parent order entry names, and the unsaved ones it was linked to.</summary>
        public void UpdateParents()
        {
            foreach (ManufacturingOrder mor in InputList)
            {
                mor.Parents = InputList.Where(p => (p.DocEntry > 0 && p.DocEntry == mor.U_ParentMorDocEntry) || (p.DocEntry == 0 && mor.Parents.Contains(p))).ToList();
            }
        }

        /// <summary>Whether the orders come from the MRP's recommendations (their semi-products are then split by the items' order quantities).</summary>
        public bool FromMRP { get; set; }

        /// <summary>
        /// Adds, after each order of the list that no order of the list has as its parent, the unsaved orders of
        /// its semi-products and their lower levels (ManufacturingOrder.GetMorListForSemiProductInternal).
        /// </summary>
        public void CreateLowerlevelChildren()
        {
            foreach (ManufacturingOrder mor in InputList.ToList())
            {
                if (InputList.Any(p => ((ManufacturingOrder)p).Parents.Contains(mor)))
                    continue;
                InputList.InsertRange(InputList.IndexOf(mor) + 1, mor.GetMorListForSemiProductInternal(true, FromMRP, 1d));
            }
        }

        /// <summary>Parents first: orders by their level (their depth below their top order), in their given order otherwise.</summary>
        public void SortMor()
        {
            foreach (ManufacturingOrder mor in InputList)
                mor.Level = Depth(mor, 0);
            var sorted = InputList.OrderBy(p => ((ManufacturingOrder)p).Level).ToList();
            InputList.Clear();
            InputList.AddRange(sorted);
        }

        private static int Depth(ManufacturingOrder mor, int level)
        {
            if (mor.Parents == null || mor.Parents.Count == 0 || level > 100)
                return level;
            return mor.Parents.Max(p => Depth((ManufacturingOrder)p, level + 1));
        }
    }
}

namespace CylaLia.ProcessForce.API.Scheduling
{
    public partial class MultiScheduleParameters
    {
        /// <summary>Adds the orders given, in their order, as Add adds one.</summary>
        public void AddRange(IEnumerable<IManufacturingOrder> mors)
        {
            foreach (IManufacturingOrder mor in mors)
            {
                Add(mor);
            }
        }
    }
}
