namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeBookingReport
{
    public partial class ManufacturingTimeBookingReportForm
    {
        /// <summary>The manufacturing order whose time bookings the report shows; set by the order's menu before the form opens.</summary>
        public static int DocEntry;
    }
}
