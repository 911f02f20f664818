using System.Collections.ObjectModel;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    /// <summary>A quantity being split over resources: the split rows and the quantity not yet given to any.</summary>
    public class SplitModel
    {
        public ObservableCollection<SplitItem> Resources { get; } = new ObservableCollection<SplitItem>();

        /// <summary>The quantity to split.</summary>
        public double Quantity { get; set; }

        /// <summary>What is left of the quantity after the rows' values.</summary>
        public double FreeQuantity
        {
            get { return Quantity - Resources.Where(p => !p.IsDeleted).Sum(p => p.CurrentValue); }
        }
    }
}
