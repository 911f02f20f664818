/*
 * Maps ingredient classifications onto DORBEFEN_OICS as a header-only UDOBean whose fields go
 * through the base Get/Set. Ingredient and item ingredient data refer to classifications from
 * their own lines through U_ClassCode. U_ClassType is a plain string here, and nothing in this
 * class resolves it.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    [UDOObject(ObjectTypes.IngredientClassification, ObjectTypes.pfIngredientClassification)]
    public class IngredientClassification : UDOBean, IIngredientClassification
    {
        public IngredientClassification(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_IgdClass"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OICS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Desc { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassType { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
