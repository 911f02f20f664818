using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    // UDO code as the 001 authorization names it; the table as the callers query it.
    [UDOObject(ObjectTypes.IngredientTemplate, ObjectTypes.DORBEFEN_OIGT)]
    public class IngredientTemplate : UDOBean, IIngredientTemplate
    {
        public IngredientTemplate(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_IgdTmpl"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIGT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
