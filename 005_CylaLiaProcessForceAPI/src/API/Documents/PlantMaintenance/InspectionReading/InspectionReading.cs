using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading
{
    [UDOObject(ObjectTypes.InspectionReading, ObjectTypes.DORBEFEN_InspectionReading, ObjectTypes.DORBEFEN_InspectionRead, ObjectTypes.DORBEFEN_UCO_InspectionReading, ObjectTypes.PFBInspectionReading, ObjectTypes.UDO_D_InspectionRead, ObjectTypes.otInspection, ObjectTypes.DORBEFEN_OINR)]
    public partial class InspectionReading : UDOBean, IInspectionReading
    {

        public InspectionReading(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_InspRead"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIRD"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_ConfirmZero { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MaintenanceOrder { get { return Get<string>(); } set { Set(value); } }
        public string U_MESIPCode { get { return Get<string>(); } set { Set(value); } }
        public int U_MaintenanceOrderCheckpointLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_FollowUpMaintenanceOrder { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_Time { get { return Get<int>(); } set { Set(value); } }
        public string U_AspectPointId { get { return Get<string>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.InspectionReadingStatus U_Status { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.InspectionReadingStatus>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_CheckpointType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public string U_FindCode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_Critical { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateMainOrder { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_Memo { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
