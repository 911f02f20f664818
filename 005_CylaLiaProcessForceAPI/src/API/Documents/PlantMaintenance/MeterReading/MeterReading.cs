using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    [UDOObject(ObjectTypes.MeterReading, ObjectTypes.MeterReadings, ObjectTypes.MeterRead, ObjectTypes.MaintenanceMeterReading, ObjectTypes.OT_METER_READING, ObjectTypes.PhysicalMeterReading, ObjectTypes.UDO_D_MeterRead, ObjectTypes.DORBEFEN_OMTR, ObjectTypes.DORBEFEN_OMRI)]
    public partial class MeterReading : UDOBean, IMeterReading
    {
        private readonly MeterReadingInheritences inheritences;

        public MeterReading(string token) : base(token)
        {
            inheritences = RegisterChild(new MeterReadingInheritences(this), "Inheritences");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_MeterRead"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMRD"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType U_EntryType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType>(); } set { Set(value); } }
        public string U_MaintenanceOrder { get { return Get<string>(); } set { Set(value); } }
        public string U_LastReadingDocument { get { return Get<string>(); } set { Set(value); } }
        public int U_MaintenanceOrderCheckpointLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_FollowUpMaintenanceOrder { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_Time { get { return Get<int>(); } set { Set(value); } }
        public string U_PhysicalMICode { get { return Get<string>(); } set { Set(value); } }
        public string U_Meter { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public MeterReadingStatus U_Status { get { return Get<MeterReadingStatus>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_CheckpointType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public string U_FindCode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_TemplateMainOrder { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_Memo { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.CreatedFromType U_CreatedFromType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.CreatedFromType>(); } set { Set(value); } }
        public double U_MaxValue { get { return Get<double>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_IsCorrection { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IMeterReadingInheritences Inheritences
        {
            get { return inheritences; }
        }
    }

    public partial class MeterReadingInheritences : ChildBeans<IMeterReadingInheritences>, IMeterReadingInheritences
    {
        public MeterReadingInheritences(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MRD1"; }
        }

        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Inherited { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }
}
