using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    /// <summary>
    /// The split screen's orders (written from its callers): the orders picked on the scheduling board,
    /// their sub-orders, and the sub-orders of the parents selected in the screen's parent grid.
    /// </summary>
    partial class SplitModel
    {
        internal List<ManufacturingOrder> ParentMORs { get; set; }

        internal List<ManufacturingOrder> ChildMORs { get; set; }

        internal List<ManufacturingOrder> SelectedChildMORs { get; set; }
    }
}
