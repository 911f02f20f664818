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

        /// <summary>Each order's parents are the orders of the list its parent order entry names.</summary>
        public void UpdateParents()
        {
            foreach (ManufacturingOrder mor in InputList)
            {
                mor.Parents = InputList.Where(p => p.DocEntry > 0 && p.DocEntry == mor.U_ParentMorDocEntry).ToList();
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
