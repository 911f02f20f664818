using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    /// <summary>How a meter reading is entered (U_EntryType).</summary>
    public enum EntryType
    {
        [DatabaseValue("R")]
        Reading,
        [DatabaseValue("D")]
        Diff,
        Manual,
        Physical,
        PhysicalMeterDisconnection,
        AC,
        Kilometers,
    }

    /// <summary>Converts an entry type to and from its database value (R, D).</summary>
    public static class EntryTypeConverter
    {
        /// <summary>The entry type of a database value; an empty value is the tables' default, D.</summary>
        public static EntryType Convert(string value)
        {
            object type = FieldValueConverter.ToFieldType(value ?? string.Empty, typeof(EntryType));
            return type == null ? EntryType.Diff : (EntryType)type;
        }

        public static string Convert(EntryType value)
        {
            return (string)FieldValueConverter.ToDatabase(value);
        }
    }

    /// <summary>
    /// The screen a meter reading was created from (U_CreatedFromType: MIM the maintainable item's effective
    /// meter, MIS its meter setting correction, MIC its meter connection, MOC a maintenance order's
    /// checkpoint, OTH other). A printed work order has no code of its own in 001's list.
    /// </summary>
    public enum CreatedFromType
    {
        [DatabaseValue("MIM")]
        MaintainableItem,
        [DatabaseValue("MIS")]
        MaintainableItem2,
        [DatabaseValue("MIC")]
        MaintainableItemEffMeterConnection,
        [DatabaseValue("MOC")]
        ReadingDocument_MOChecklist,
        PrintWorkOrder,
        [DatabaseValue("OTH")]
        Other,
    }

    /// <summary>The status of a meter reading (U_Status: ST, CA, PR, CL, CN).</summary>
    public enum MeterReadingStatus
    {
        [DatabaseValue("ST")]
        Started,
        [DatabaseValue("CA")]
        Calculated,
        [DatabaseValue("PR")]
        Propagated,
        [DatabaseValue("CL")]
        Closed,
        [DatabaseValue("CN")]
        Canceled,
        [DatabaseValue("CN")]
        Cancelled = Canceled,
        // A reading made new (its physical meter picked again) starts over.
        [DatabaseValue("ST")]
        Created = Started,
    }

    /// <summary>What a new meter reading is opened with.</summary>
    public class MeterReadingData
    {
        public string MiCode { get; set; }
        public string MeterType { get; set; }
        public string PhysicalMICode { get; set; }
        public string MeterUnit { get; set; }
        public CreatedFromType CreatedFrom { get; set; }
        public EntryType EntryType { get; set; }
        public YesNoType IsCorrection { get; set; }
        public string Remarks { get; set; }
        public bool IsOk { get; set; }
        public int RowNumber { get; set; }
        public bool IsConnectionDisconnection { get; set; }
        public int MoDocEntry { get; set; }
        public int ChecklistLineNum { get; set; }
        public string CheckpointCode { get; set; }
        public string CheckScope { get; set; }
        public YesNoType Done { get; set; }
        public YesNoType RequiredEntry { get; set; }
        public YesNoType FollowUp { get; set; }
        public FollowUpSource SourceFollowUp { get; set; }
        public string ReadingDocEntry { get; set; }
        public MeterReadingStatus MeterReadingStatus { get; set; }
        public string MemoFollowUp { get; set; }
        public string TemplateMO { get; set; }
        public MaintenanceOrderStatus MainOrderStatus { get; set; }
        public string MainOrderPriority { get; set; }
    }
}
