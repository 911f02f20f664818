/*
 * Binds the vehicle inspection document UDO, keyed by DocEntry rather than a Code, and adds two
 * helpers that work outside the Get and Set fields. SetDefaultSeries asks the company connection
 * for this UDO's default series. GetAllVehicleInspectionReasons runs its own query on the reason
 * table and turns each row's check flags into booleans.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents._Quality_Control_._VehicleInspections_.VehicleInspectionReason;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection
{
    [UDOObject(ObjectTypes.VehicleInspection, ObjectTypes.OQCVIC, ObjectTypes.PFUDO_VehicleInspection, ObjectTypes.udoVehicleInspection)]
    public class VehicleInspection : UDOBean, IVehicleInspection
    {
        public VehicleInspection(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_VehInsp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCVI"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_Created { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_GRCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ObjType { get { return Get<string>(); } set { Set(value); } }

        public void SetDefaultSeries()
        {
            int nextNumber = 0;
            // nextNumber exists only for the helper's ref parameter. Whatever the helper writes
            // there is dropped, so only Series changes and DocNum is left as it was.
            Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(Token), UDOCode, ref nextNumber);
        }

        public List<VehicleInspectionReasonSimple> GetAllVehicleInspectionReasons()
        {
            var result = new List<VehicleInspectionReasonSimple>();
            // The using block disposes the recordset even if the query or a conversion throws. An
            // empty table yields an empty list, not null.
            using (var rs = new CTRecordset(Token))
            {
                // Rows are sorted by U_RsnCode, so the list comes out in code order. The reason's
                // group, remarks, Code and Name columns are not read.
                rs.DoQuery("SELECT \"U_RsnCode\", \"U_RsnName\", \"U_ChSpills\", \"U_Rubbish\", \"U_SpProd\", \"U_OdorInsp\", \"U_PestInsp\", \"U_PgInsp\", \"U_Temp\" FROM \"@DORBEFEN_OCVC\" ORDER BY \"U_RsnCode\"");
                while (!rs.EoF)
                {
                    result.Add(new VehicleInspectionReasonSimple
                    {
                        RsnCode = Convert.ToString(rs.Fields.Item("U_RsnCode").Value),
                        RsnName = Convert.ToString(rs.Fields.Item("U_RsnName").Value),
                        ChemicalCheck = IsYes(rs, "U_ChSpills"),
                        RubbishCheck = IsYes(rs, "U_Rubbish"),
                        SpoledCheck = IsYes(rs, "U_SpProd"),
                        OdorCheck = IsYes(rs, "U_OdorInsp"),
                        PestCheck = IsYes(rs, "U_PestInsp"),
                        PcgCheck = IsYes(rs, "U_PgInsp"),
                        TempCheck = IsYes(rs, "U_Temp"),
                    });
                    // Without this step EoF never turns true and the loop keeps adding the first
                    // row.
                    rs.MoveNext();
                }
            }
            return result;
        }

        private static bool IsYes(CTRecordset rs, string column)
        {
            // Only the exact string Y counts. "y", "N", an empty value, or a null field (which
            // Convert.ToString makes an empty string) all give false.
            return Convert.ToString(rs.Fields.Item(column).Value) == "Y";
        }
    }
}
