/*
 * Maps a sampling table to DORBEFEN_OSTB and shows no values from other records. Its one added
 * rule is that a sampling table named by a quality plan cannot be deleted.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable
{
    [UDOObject(ObjectTypes.SamplingTable, ObjectTypes.doSamplingTbl, ObjectTypes.OT_SAMPLING_TABLE)]
    public class SamplingTable : QualityControlUDOBean, ISamplingTable
    {
        public SamplingTable(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_SamplingTbl"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSTB"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_Code is what quality plans store in U_SamplingTable; the delete check ignores Code.
        /// </summary>
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Only a saved record that nothing points at can be deleted.</summary>
        public override bool CanDelete()
        {
            // For example, a plan with U_SamplingTable "ST1" blocks deleting the table whose
            // U_Code is "ST1". An empty U_Code never counts as used, and no query runs when the
            // base check fails.
            return base.CanDelete() && !(IsUsed("@DORBEFEN_OQPL", "U_SamplingTable", U_Code));
        }
    }
}
