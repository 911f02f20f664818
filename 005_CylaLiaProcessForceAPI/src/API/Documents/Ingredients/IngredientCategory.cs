using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    [UDOObject(ObjectTypes.IngredientCategory, ObjectTypes.otIngredientCategory)]
    public class IngredientCategory : UDOBean, IIngredientCategory
    {
        public IngredientCategory(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OIGC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIGC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
