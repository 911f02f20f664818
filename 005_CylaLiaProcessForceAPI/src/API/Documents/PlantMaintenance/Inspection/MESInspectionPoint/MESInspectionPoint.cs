/*
 * Binds the MES inspection point user-defined object on the quality control bean base and adds one
 * form-only value and a delete guard. DS_MICode is not a table column: it goes through
 * GetFormValue and SetFormValue, and FormDataSources maps it to the form data source MICodeDS.
 * LookUpFormValues fills it through GetAssignedMI, and CanDelete checks the same U_MESIPCode
 * column that GetAssignedMI searches.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint
{
    [UDOObject(ObjectTypes.MESInspectionPoint, ObjectTypes.DORBEFEN_MESInspPoint, ObjectTypes.ptMESInspectionPoint, ObjectTypes.DORBEFEN_UDO_MESInspPoint, ObjectTypes.otMESInspectionPoint)]
    public class MESInspectionPoint : QualityControlUDOBean, IMESInspectionPoint
    {
        public MESInspectionPoint(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_MESInspPoint"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMIP"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Class { get { return Get<string>(); } set { Set(value); } }
        public string U_Category { get { return Get<string>(); } set { Set(value); } }
        public string U_DataType { get { return Get<string>(); } set { Set(value); } }
        public string U_DirectionType { get { return Get<string>(); } set { Set(value); } }
        public string U_Server { get { return Get<string>(); } set { Set(value); } }
        public string U_Database { get { return Get<string>(); } set { Set(value); } }
        public string U_Table { get { return Get<string>(); } set { Set(value); } }

        public string DS_MICode { get { return GetFormValue(); } set { SetFormValue(value); } }

        protected override IDictionary<string, string> FormDataSources
        {
            // A new dictionary is built on every read, so a caller that changes the returned one
            // does not change the mapping seen later.
            get { return new Dictionary<string, string> { { "DS_MICode", "MICodeDS" } }; }
        }

        /// <summary>The maintainable item (its code) whose inspection points (DORBEFEN_MIT4) name this point.</summary>
        public void GetAssignedMI()
        {
            // Matches U_MESIPCode in @DORBEFEN_MIT4 against this point's Code and copies the
            // matching row's Code column into DS_MICode, so Code has to be set before the call.
            LookUp("@DORBEFEN_MIT4", "U_MESIPCode", Code, new Dictionary<string, string> { { "Code", "DS_MICode" } });
        }

        protected override void LookUpFormValues()
        {
            GetAssignedMI();
        }

        /// <summary>In use while a maintainable item's inspection point or an inspection reading names it.</summary>
        public override bool CanDelete()
        {
            // The base check runs first and short-circuits, so the two usage lookups run only when
            // the base already allows deletion.
            return base.CanDelete() && !IsUsed("@DORBEFEN_MIT4", "U_MESIPCode", Code) && !IsUsed("@DORBEFEN_OIRD", "U_MESIPCode", Code);
        }
    }
}
