using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// The type of a checkpoint (U_Type of the checklist lines; the tables' values CI, QS, QN, QL, IN, MR).
    /// The callers name further kinds of points; those are stored under their names. The names at the end
    /// are other names the callers give to a table value.
    /// </summary>
    public enum CheckpointType
    {
        // No type (an empty U_Type), as a line typed on a screen without one is saved.
        [DatabaseValue("")]
        None,
        [DatabaseValue("CI")]
        Activity,
        [DatabaseValue("QS")]
        Question,
        [DatabaseValue("QN")]
        Measurement,
        [DatabaseValue("QL")]
        Observation,
        [DatabaseValue("IN")]
        Inspection,
        [DatabaseValue("MR")]
        MeterReading,
        Acceptance,
        Aspect,
        Characteristic,
        Choice,
        Condition,
        Counter,
        CounterReadingContaining,
        FloatValueIndicationContaining,
        Informative,
        Insert,
        InspectionReading,
        Instruction,
        Metering,
        NonRecurrentPoint,
        Number,
        ParameterMeasurementCounter,
        ParameterMeasurementManual,
        Percent,
        PointMetrical,
        PointMetricalPhoto,
        PointPhoto,
        PointTextual,
        PointTextualPhoto,
        QuantitativeEngineeringContaining,
        Quantity,
        RecurrentPoint,
        Signals,
        Subtitle,
        Tooling,
        ValueIndicationContaining,
        // Names the callers give to a table value, judged from what each does for the type: the meter
        // type list, meter readings, entry type and physical meter; the aspects, point types, aspect points.
        [DatabaseValue("MR")]
        Meter = MeterReading,
        [DatabaseValue("MR")]
        EquipmentMeter = MeterReading,
        [DatabaseValue("MR")]
        PhysicalMeterReading = MeterReading,
        [DatabaseValue("MR")]
        EmStands = MeterReading,
        [DatabaseValue("MR")]
        chckpType_MeterMeasurement = MeterReading,
        [DatabaseValue("IN")]
        Points = Inspection,
        [DatabaseValue("IN")]
        AspectInspection = Inspection,
        [DatabaseValue("IN")]
        Defect = Inspection,
    }

    /// <summary>The status of a maintenance order (U_MOStatus, U_MainOrderStatus).</summary>
    public enum MaintenanceOrderStatus
    {
        [DatabaseValue("O")]
        Open,
        [DatabaseValue("ST")]
        InProgress,
        [DatabaseValue("CL")]
        Closed,
        [DatabaseValue("CN")]
        Cancelled,
        Defined,
        Done,
        NotPlanned,
        [DatabaseValue("ON")]
        OnHold,
        Planned,
        ReleasedForExecution,
        moStatus_Service_Execution,
        no,
        [DatabaseValue("O")]
        O = Open,
        // The other statuses of 001's lists (U_MOStatus, U_MainOrderStatus).
        [DatabaseValue("WR")]
        WorkRequest = 100,
        [DatabaseValue("NS")]
        NotScheduled,
        [DatabaseValue("SC")]
        Scheduled,
        [DatabaseValue("RL")]
        Released,
        [DatabaseValue("FN")]
        Finished,
        [DatabaseValue("NO")]
        NotSet,
    }

    /// <summary>How an aspect depends on time (U_TimeDependency: LI, LD).</summary>
    public enum TimeDependencyType
    {
        Independent,
        [DatabaseValue("LI")]
        LifeTimeLimit,
        [DatabaseValue("LD")]
        TimeInterval,
    }

    /// <summary>Where a follow-up of a checkpoint comes from (U_SourceFollowUp).</summary>
    public enum FollowUpSource
    {
        // No source (an empty U_SourceFollowUp), as a line typed on a screen without one is saved.
        [DatabaseValue("")]
        None,
        General,
        Inspection,
        MeterReading,
        PointResult,
        // The tables' default, to which the task screen resets the combo where the template
        // checkpoint screen (another copy) resets the source to User.
        [DatabaseValue("H")]
        User,
    }

    /// <summary>The status of an inspection reading (U_Status: ST started, CL closed; a required reading is a started one).</summary>
    public enum InspectionReadingStatus
    {
        [DatabaseValue("ST")]
        Open,
        Rejected,
        [DatabaseValue("ST")]
        Required,
        [DatabaseValue("CL")]
        Closed,
    }

    /// <summary>The confidence in a reading (U_ConfidenceRating of the checklist lines: V, I, D).</summary>
    public enum ConfidenceRating
    {
        [DatabaseValue("V")]
        Ok,
        [DatabaseValue("I")]
        Invalid,
        [DatabaseValue("D")]
        Discontinuity,
    }

    /// <summary>A material line of a maintenance template or order as the schedule hands it on.</summary>
    public class MaterialData
    {
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string RevisionCode { get; set; }
        public double Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string WarehouseCode { get; set; }
        public string IssueType { get; set; }
        public bool Specific { get; set; }
    }
}
