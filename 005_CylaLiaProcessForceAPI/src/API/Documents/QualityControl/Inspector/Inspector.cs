/*
 * Maps an inspector onto a bean and fills in, for its screen, details of the inspector group,
 * employee and warehouse it points at. Stored codes go through Get and Set, and the seven DS_
 * properties go through GetFormValue and SetFormValue. LookUpFormValues runs three lookups, one
 * per referenced record. formDataSources ties each DS_ name to a form data source ID.
 * InspectorNcmr repeats both with the same IDs.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Inspector
{
    [UDOObject(ObjectTypes.Inspector, ObjectTypes.QualityControl_Inspector)]
    public class Inspector : QualityControlUDOBean, IInspector
    {

        public Inspector(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Inspector"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OINS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_InsCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Held as a string but matched against the empID column of OHEM.
        /// </summary>
        public string U_EmployeeId { get { return Get<string>(); } set { Set(value); } }
        public string U_InsGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string DS_InspectorGroupTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_InspectorGroupName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_InspectorGroupRemarks { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_EmployeeFirstName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_EmployeeSecondName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_EmployeeLastName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_WarehouseName { get { return GetFormValue(); } set { SetFormValue(value); } }

        // The inspector screen shows the group, the employee and the warehouse under the same user
        // data sources as the NCMR inspector screen.
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_InspectorGroupTableCode", "InGrCodDs" },
            { "DS_InspectorGroupName", "InGrNamDs" },
            { "DS_InspectorGroupRemarks", "InGrRmkDs" },
            { "DS_EmployeeFirstName", "InEmpFrDs" },
            { "DS_EmployeeSecondName", "InEmpScDs" },
            { "DS_EmployeeLastName", "InEmpLsDs" },
            { "DS_WarehouseName", "InWhsCdDs" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        /// <summary>
        /// The three lookups together write exactly the seven keys of formDataSources: three group
        /// values, three name parts and the warehouse name.
        /// </summary>
        protected override void LookUpFormValues()
        {
            // The group is found by its U_InsGrpCode, the same column InspectorGroup.CanDelete
            // searches in this inspector table.
            LookUp("@DORBEFEN_OING", "U_InsGrpCode", U_InsGrpCode, new Dictionary<string, string> { { "Code", "DS_InspectorGroupTableCode" }, { "U_InsGrpName", "DS_InspectorGroupName" }, { "U_InsGrpRemarks", "DS_InspectorGroupRemarks" } });
            // Pulls first, middle and last names from the employee table; middleName lands in
            // DS_EmployeeSecondName.
            LookUp("OHEM", "empID", U_EmployeeId, new Dictionary<string, string> { { "firstName", "DS_EmployeeFirstName" }, { "middleName", "DS_EmployeeSecondName" }, { "lastName", "DS_EmployeeLastName" } });
            // Only the warehouse name is mapped; the code itself is already in U_WhsCode.
            LookUp("OWHS", "WhsCode", U_WhsCode, new Dictionary<string, string> { { "WhsName", "DS_WarehouseName" } });
        }
    }
}
