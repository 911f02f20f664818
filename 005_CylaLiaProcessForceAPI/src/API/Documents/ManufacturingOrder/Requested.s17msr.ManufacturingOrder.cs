using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The order's absolute manufacturing time (U_AbsManTime, stored in seconds).</summary>
        TimeSpan U_AbsManTime { get; set; }
    }

    /// <summary>
    /// What the scheduling board keeps on an order while it shows it (written from its callers): its
    /// parent orders among the scheduled ones and its level below them, whether it is to be created
    /// or updated, the key that tells it from the others on the board, and the delivery date and
    /// internal lead time its sales order or recommendation gives it.
    /// </summary>
    public partial class ManufacturingOrder
    {
        public List<IManufacturingOrder> Parents { get; set; } = new List<IManufacturingOrder>();

        public int Level { get; set; }

        public bool Create { get; set; }

        public string Key { get; set; }

        public DateTime? DeliveryDateTime { get; set; }

        public DateTime? OriginalDeliveryDateTime { get; set; }

        public TimeSpan? InternalLeadTime { get; set; }

        public TimeSpan U_AbsManTime { get { return PlantMaintenance.Common.DurationField.Get(FieldDictionary); } set { PlantMaintenance.Common.DurationField.Set(FieldDictionary, value); } }

        /// <summary>The manufacturing order's default numbering series.</summary>
        public void SetDefaultSeries()
        {
            int nextNumber = 0;
            Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(Token), UDOCode, ref nextNumber);
        }
    }
}
