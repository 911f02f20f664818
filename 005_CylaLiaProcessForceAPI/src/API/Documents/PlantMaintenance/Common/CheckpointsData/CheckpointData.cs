using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointsData
{
    /// <summary>
    /// The values of one checklist point, held while a line is inserted before it (the template
    /// screen's checklist and route checklist grids copy a point through it).
    /// </summary>
    public class CheckpointData
    {
        public int TaskLineNum { get; set; }
        public int Sequence { get; set; }
        public string CheckCode { get; set; }
        public string CheckScope { get; set; }
        public CheckpointType Type { get; set; }
        public YesNoType RequiredEntry { get; set; }
        public YesNoType Done { get; set; }
        public string MeterType { get; set; }
        public string MICode { get; set; }
        public string Aspect { get; set; }
        public string AspectDescription { get; set; }
        public string PointType { get; set; }
        public string PointTypeDescription { get; set; }
        public YesNoType FollowUp { get; set; }
        public FollowUpSource SourceFollowUp { get; set; }
        public string MemoFollowUp { get; set; }
        public string Remarks { get; set; }
        public string TemplateMO { get; set; }
        public MaintenanceOrderStatus MainOrderStatus { get; set; }
        public string MainOrderPriority { get; set; }
        public string AspectPointId { get; set; }
        public string AspectPointDescription { get; set; }
        public string MethodCode { get; set; }
        public string Condition { get; set; }
    }
}
