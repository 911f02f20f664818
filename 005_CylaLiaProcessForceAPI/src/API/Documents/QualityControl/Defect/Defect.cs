/*
 * Maps a quality control defect onto a bean and fills in, for its screen, the defect group it
 * belongs to. Stored fields go through Get and Set, while the three DS_ properties go through
 * GetFormValue and SetFormValue. LookUpFormValues reads the defect group table by U_DefGrpCode.
 * DefectGroup.CanDelete checks that same column in this defect table.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Defect
{
    [UDOObject(ObjectTypes.Defect)]
    public class Defect : QualityControlUDOBean, IDefect
    {
        public Defect(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Defect"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ODEF"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_DefCode { get { return Get<string>(); } set { Set(value); } }
        public string U_DefName { get { return Get<string>(); } set { Set(value); } }
        public string U_DefRemarks { get { return Get<string>(); } set { Set(value); } }
        public string U_DefGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string DS_DefectGroupTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_DefectGroupName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_DefectGroupRemarks { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>
        /// One entry per DS_ property, keyed by the same names LookUpFormValues uses as its
        /// targets.
        /// </summary>
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_DefectGroupTableCode", "DfGrCodDs" },
            { "DS_DefectGroupName", "DfGrNamDs" },
            { "DS_DefectGroupRemarks", "DfGrRmkDs" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        protected override void LookUpFormValues()
        {
            // Matches on the group's U_DefGrpCode, not its Code, and maps three of the group's
            // columns, Code among them, onto the DS_ properties.
            LookUp("@DORBEFEN_ODEG", "U_DefGrpCode", U_DefGrpCode, new Dictionary<string, string> { { "Code", "DS_DefectGroupTableCode" }, { "U_DefGrpName", "DS_DefectGroupName" }, { "U_DefGrpRemarks", "DS_DefectGroupRemarks" } });
        }
    }
}
