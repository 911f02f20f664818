// The inspection reading's rules that its screen's handler (InspectionReadingEventHandler) calls and no
// file of the first commit holds; written from its callers, the reading's fields (U_Critical: NO, MS/MP/MX
// below the minimums, XS/XP/XX above the maximums) and the maintainable item's aspect point lines
// (@DORBEFEN_MIT6: the limits and the order template of each level).
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;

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
