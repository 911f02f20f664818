/*
 * Maps an inspector group onto a bean and blocks its deletion while any inspector, of either kind,
 * still names it.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup
{
    [UDOObject(ObjectTypes.InspectorGroup, ObjectTypes.IpInspectionTableMD, ObjectTypes.QualityControl_InspectorGroup)]
    public class InspectorGroup : QualityControlUDOBean, IInspectorGroup
    {
        public InspectorGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_InspectorGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OING"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_InsGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_InsGrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_InsGrpRemarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Only a saved record that nothing points at can be deleted.</summary>
        public override bool CanDelete()
        {
            // Needs the base check to pass, and neither @DORBEFEN_OINS nor @DORBEFEN_OINN may hold
            // a row with a matching U_InsGrpCode. Both operators short-circuit, so a match in the
            // inspector table skips the NCMR query. Example: a group used by one NCMR inspector
            // only fails the second check, so this returns false.
            return base.CanDelete() && !(IsUsed("@DORBEFEN_OINS", "U_InsGrpCode", U_InsGrpCode) || IsUsed("@DORBEFEN_OINN", "U_InsGrpCode", U_InsGrpCode));
        }
    }
}
