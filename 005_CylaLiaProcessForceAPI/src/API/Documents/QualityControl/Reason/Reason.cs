/*
 * Maps a quality control reason to DORBEFEN_ORSN and shows, beside its own fields, the code, name
 * and remarks of the reason group named in U_RsnGrpCode. The three DS_ values live in
 * QualityControlUDOBean's form value store. They move to and from the form's user data sources
 * through the map below, and LookUpFormValues refills them from the group table each time the
 * object is shown after a load.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Reason
{
    [UDOObject(ObjectTypes.Reason)]
    public class Reason : QualityControlUDOBean, IReason
    {
        public Reason(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Reason"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORSN"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnName { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnRemarks { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnGrpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The property name is the store key, because GetFormValue takes the caller's name, so it
        /// must match the keys in both maps below; a renamed property would read empty.
        /// </summary>
        public string DS_ReasonGroupTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ReasonGroupName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ReasonGroupRemarks { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>
        /// Maps each property name to its user data source UID. A UID the form lacks is skipped on
        /// both read and write. The map is static, so all instances share it.
        /// </summary>
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_ReasonGroupTableCode", "RnGrCodDs" },
            { "DS_ReasonGroupName", "RnGrNamDs" },
            { "DS_ReasonGroupRemarks", "RnGrRmkDs" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        protected override void LookUpFormValues()
        {
            // Maps group columns to DS_ properties, matched on the group's U_RsnGrpCode. For
            // example, U_RsnGrpCode "G1" fills the three values from the ORSG row whose
            // U_RsnGrpCode is "G1". An empty code, or no such row, leaves all three empty.
            LookUp("@DORBEFEN_ORSG", "U_RsnGrpCode", U_RsnGrpCode, new Dictionary<string, string> { { "Code", "DS_ReasonGroupTableCode" }, { "U_RsnGrpName", "DS_ReasonGroupName" }, { "U_RsnGrpRemarks", "DS_ReasonGroupRemarks" } });
        }
    }
}
