/*
 * Maps a reason group to DORBEFEN_ORSG. It shows no values from other records, and it adds a
 * delete check that looks for reasons and NCMR reasons still naming its U_RsnGrpCode.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup
{
    [UDOObject(ObjectTypes.ReasonGroup)]
    public class ReasonGroup : QualityControlUDOBean, IReasonGroup
    {
        public ReasonGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ReasonGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORSG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// This is the value reasons and NCMR reasons store in their own U_RsnGrpCode; it, not
        /// Code, is what the delete check and their lookups match.
        /// </summary>
        public string U_RsnGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnGrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnGrpRemarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Only a saved record that nothing points at can be deleted.</summary>
        public override bool CanDelete()
        {
            // The base check runs first, so when it fails no query runs, and || stops after the
            // reason table once that finds a match. An empty U_RsnGrpCode makes both IsUsed calls
            // false, so the base alone decides.
            return base.CanDelete() && !(IsUsed("@DORBEFEN_ORSN", "U_RsnGrpCode", U_RsnGrpCode) || IsUsed("@DORBEFEN_ORNN", "U_RsnGrpCode", U_RsnGrpCode));
        }
    }
}
