namespace CylaLia.ProcessForce.Database.QueryManager.Queries.Misc
{
    /// <summary>
    /// UIDs of the operation binding screens that the component operations handler names: the
    /// data table of the binding screen's selected inputs grid (OBSelInGrd), and the dialog's user
    /// data source that tells a manufacturing order ("MO") from a bill of materials.
    /// </summary>
    internal static class Misc
    {
        internal static class dtOBSelIN
        {
            internal const string dtUID = "OBSelIN";
        }

        internal static class UDS
        {
            internal const string UDSMOorBOM = "MOorBOM";
            internal const string uds_MOorBoM_ManufacturingOrder = "MO";
        }
    }
}
