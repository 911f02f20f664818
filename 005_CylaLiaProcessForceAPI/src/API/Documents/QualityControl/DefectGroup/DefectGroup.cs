/*
 * Maps a defect group onto a bean and refuses deletion while any defect still refers to it. Unlike
 * Defect, it declares no DS_ values or lookups.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup
{
    [UDOObject(ObjectTypes.DefectGroup, ObjectTypes.IDefectGroup)]
    public class DefectGroup : QualityControlUDOBean, IDefectGroup
    {
        public DefectGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_DefectGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ODEG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_DefGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_DefGrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_DefGrpRemarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Only a saved record that nothing points at can be deleted.</summary>
        public override bool CanDelete()
        {
            // && stops at a false base answer, so the defect table is queried only when the base
            // allows deletion. A defect refers to this group when its U_DefGrpCode equals this
            // group's.
            return base.CanDelete() && !(IsUsed("@DORBEFEN_ODEF", "U_DefGrpCode", U_DefGrpCode));
        }
    }
}
