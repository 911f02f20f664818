namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition
{
    /// <summary>One inspection condition row of its screen; OriginalCode is the code it was read under.</summary>
    public class ConditionEntry
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string ClassCode { get; set; }
        public string OriginalCode { get; set; }
    }
}
