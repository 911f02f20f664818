using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// Tells whether a plant maintenance master record may be deleted: it may when no other record
    /// refers to it. Null when the kind of record is not one this check knows.
    /// </summary>
    public static class PlantMaintenanceDeleteManager
    {
        public static bool? CanDelete(string token, string code, ObjectTypes objectType)
        {
            switch (objectType)
            {
                case ObjectTypes.otEffectiveMeterType:
                case ObjectTypes.PlantMeterType:
                case ObjectTypes.EffectiveMeterType:
                    // Maintainable items' effective meters, PM schedules' serviced items and
                    // maintenance orders made from a schedule name the effective meter type.
                    return !IsUsed(token, code, "DORBEFEN_MIT1", "U_EMType")
                        && !IsUsed(token, code, "DORBEFEN_PMS1", "U_EMType")
                        && !IsUsed(token, code, "DORBEFEN_OMTR", "U_PmSchEMType");
                default:
                    return null;
            }
        }

        internal static bool IsUsed(string token, string code, string table, string field)
        {
            var qm = new QueryManager();
            qm.CommandText = "SELECT COUNT(1) FROM \"@" + table + "\" WHERE \"" + field + "\" = @code";
            qm.AddParameter("code", code);
            using (CTRecordset rs = qm.Execute(token))
            {
                return Convert.ToInt32(rs.Fields.Item(0).Value) > 0;
            }
        }
    }
}
