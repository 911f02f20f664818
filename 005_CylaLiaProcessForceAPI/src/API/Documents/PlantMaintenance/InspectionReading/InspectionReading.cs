using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;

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

// The inspection reading screen's control states, which its initializer (InspectionReadingForm) and
// data handler (InspectionReadingDataEventHandler.27) set and no file of the first commit holds;
// written from its callers, as the manufacturing order's UISetFormByStatus: a closed reading
// (U_Status CL) is locked, a started one leaves the screen's items as its handlers set them.
namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading
{
    public partial class InspectionReading
    {
        public static void UISetFormControls(Form form, IInspectionReading inspectionReading)
        {
            if (inspectionReading.U_Status != Common.InspectionReadingStatus.Closed)
                return;
            UI.Tools.FormTools.DisableEditableItems(form);
        }
    }
}

// The inspection reading's rules that its screen's handler (InspectionReadingEventHandler) calls and no
// file of the first commit holds; written from its callers, the reading's fields (U_Critical: NO, MS/MP/MX
// below the minimums, XS/XP/XX above the maximums) and the maintainable item's aspect point lines
// (@DORBEFEN_MIT6: the limits and the order template of each level).
namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading
{
    public partial class InspectionReading
    {
        /// <summary>Whether a checkpoint of the type is read on an aspect point (the types that take a measured value).</summary>
        public static bool UsesAspectPoint(CheckpointType checkpointType)
        {
            return checkpointType == CheckpointType.Measurement || checkpointType == CheckpointType.Inspection;
        }

        /// <summary>
        /// The reading's value against its aspect point's limits: beyond an extreme, critical or
        /// preventive limit (the outermost first) the reading gets that level's criticality and order
        /// template; within them, or with no value (an unconfirmed zero), none.
        /// </summary>
        public void SetTemplateMaintenanceOrderProperties()
        {
            string critical = "NO";
            string template = string.Empty;
            if (!string.IsNullOrEmpty(U_MICode) && !string.IsNullOrEmpty(U_AspectPointId) && (U_Value != 0 || U_ConfirmZero == YesNoType.Yes))
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_MIT6";
                qm.SetSimpleResultFields("U_MinExtreme", "U_MinCritical", "U_MinPreventive", "U_MaxExtreme", "U_MaxCritical", "U_MaxPreventive",
                    "U_MinExtremeWO", "U_MinStdWO", "U_MinPrevWO", "U_MaxExtremeWO", "U_MaxStdWO", "U_MaxPrevWO");
                qm.SetSimpleWhereFields("Code", "U_AspectPointId");
                using (CTRecordset rs = qm.ExecuteSimpleParameters("", U_MICode, U_AspectPointId))
                {
                    if (rs.RecordCount > 0)
                    {
                        string[] codes = { "MX", "MS", "MP", "XX", "XS", "XP" };
                        for (int i = 0; i < codes.Length; i++)
                        {
                            double limit = Convert.ToDouble(rs.Fields.Item(i).Value);
                            if (limit != 0 && (i < 3 ? U_Value < limit : U_Value > limit))
                            {
                                critical = codes[i];
                                template = Convert.ToString(rs.Fields.Item(i + 6).Value);
                                break;
                            }
                        }
                    }
                }
            }
            U_Critical = critical;
            U_TemplateMainOrder = template;
        }

        /// <summary>Closes the reading's checkpoint: the reading is done and closed.</summary>
        public void CloseCheckPoint()
        {
            U_Done = YesNoType.Yes;
            U_Status = InspectionReadingStatus.Closed;
        }
    }
}
