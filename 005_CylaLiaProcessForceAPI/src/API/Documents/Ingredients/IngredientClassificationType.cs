using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient classification type (UDO and table DORBEFEN_OICT, master data, no children);
    /// fields as the database part declares them.</summary>
    public interface IIngredientClassificationType : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Desc { get; set; }
        string U_Remarks { get; set; }
    }

    [UDOObject(ObjectTypes.IngredientClassificationType, ObjectTypes.ctIngredientClassificationType)]
    public class IngredientClassificationType : UDOBean, IIngredientClassificationType
    {
        public IngredientClassificationType(string token) : base(token)
        {
        }

        // The object code the database part gives the table (the one ChangeRemarksFieldsIntoMemo names).
        public override string UDOCode
        {
            get { return "DORBEFEN_IgdClassType"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OICT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Desc { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
