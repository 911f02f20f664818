namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Qualification
{
    /// <summary>One qualification row of its screen; OriginalCode is the code it was read under.</summary>
    public class QualificationEntry
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Class { get; set; }
        public bool IsActive { get; set; }
        public bool IsTrainingRecord { get; set; }
        public string OriginalCode { get; set; }
    }
}
