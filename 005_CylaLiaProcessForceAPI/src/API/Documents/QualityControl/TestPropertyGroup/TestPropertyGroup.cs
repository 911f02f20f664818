/*
 * Maps a test property group onto DORBEFEN_OTPG through plain Get/Set fields, with no lines.
 * Deletion also depends on whether test properties still carry the group's U_TestPrpGrpCode.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup
{
    [UDOObject(ObjectTypes.TestPropertyGroup, ObjectTypes.QC_TestPrpGrp_UDO)]
    public class TestPropertyGroup : QualityControlUDOBean, ITestPropertyGroup
    {
        public TestPropertyGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_TestPrpGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTPG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrpGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrpGrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_TestPrpGrpRemarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Only a saved record that nothing points at can be deleted.</summary>
        public override bool CanDelete()
        {
            // The && skips IsUsed whenever base.CanDelete() refuses. IsUsed gets the test property
            // table, its group column and this group's code, so a property holding G1 blocks
            // deleting the group coded G1.
            return base.CanDelete() && !(IsUsed("@DORBEFEN_OTPR", "U_TestPrpGrpCode", U_TestPrpGrpCode));
        }
    }
}
