/*
 * Holds the identifying fields of a manufacturing order header (document, series, item, revision
 * and routing) with its planned and actual quantities; ManufacturingOrderData creates one for each
 * order.
 */
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    class HeaderDetails
    {
        public int DocumentId { get; set; }
        public string SeriesId { get; set; }
        public string SeriesName { get; set; }
        public string DocumentNo { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string RevisionCode { get; set; }
        public string RevisionName { get; set; }
        public string RoutingCode { get; set; }
        public double PlannedQuantity { get; set; }
        public double ActualQuantity { get; set; }
        /// <summary>
        /// Strings start empty and numbers start at zero, so a header can be shown or compared
        /// before any values are loaded.
        /// </summary>
        public HeaderDetails()
        {
            DocumentId = 0;
            SeriesId = "";
            SeriesName = "";
            DocumentNo = "";
            ItemCode = "";
            ItemName = "";
            RevisionCode = "";
            RevisionName = "";
            RoutingCode = "";
            PlannedQuantity = 0;
            ActualQuantity = 0;
        }
    }
}
