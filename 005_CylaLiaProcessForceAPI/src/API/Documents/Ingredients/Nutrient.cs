/*
 * Wraps nutrient master data as a user-defined object. The bean reads and writes fields of
 * DORBEFEN_ONUT through the base class's Get and Set, and GetByCode loads a record by its nutrient
 * code rather than by its key.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    [UDOObject(ObjectTypes.Nutrient, ObjectTypes.otNutrient, ObjectTypes.DORBEFEN_Nutrient, ObjectTypes.IdgNu)]
    public class Nutrient : UDOBean, INutrient
    {
        public Nutrient(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Nutrient"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ONUT"; }
        }

        /// <summary>Loads the nutrient whose nutrient code (U_Code) is the one given; 0 when found.</summary>
        public int GetByCode(string code)
        {
            // The '@' prefix gives the user table's name as SAP Business One stores it. The helper
            // turns the U_Code value into the record's key, and GetByKey's result is returned
            // unchanged.
            return GetByKey(CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(Token, "@" + TableName, "U_Code", code));
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Desc { get { return Get<string>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_CatCode { get { return Get<string>(); } set { Set(value); } }
        public string U_AltCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
