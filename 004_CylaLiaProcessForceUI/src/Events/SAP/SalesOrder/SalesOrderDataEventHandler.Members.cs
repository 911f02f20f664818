using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    public partial class SalesOrderDataEventHandler
    {
        private partial class RevisionValidationDocLines
        {
            /// <summary>The line's item, its revision and its due date (MinValue when the line has none).</summary>
            public string ItemCode { get; set; }
            public string Revision { get; set; }
            public DateTime DueDate { get; set; }

            /// <summary>The revision statuses that a sales order line may name (set by the constructor).</summary>
            private string[] ALlowedStatuses;
        }
    }
}
