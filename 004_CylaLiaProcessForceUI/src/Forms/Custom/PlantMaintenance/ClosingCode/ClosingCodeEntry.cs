namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ClosingCode
{
    /// <summary>One closing code row of the closing code screen; OriginalCode is the code it was read under.</summary>
    public class ClosingCodeEntry
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string OriginalCode { get; set; }
    }
}
