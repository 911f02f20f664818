namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    public partial interface IIngredientTemplate
    {
        /// <summary>Reads the template whose U_Code is the template code given; 0 when found.</summary>
        int GetByTmplCode(string code);
    }

    public partial class IngredientTemplate
    {
        public int GetByTmplCode(string code)
        {
            return GetByKey(CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(Token, "@" + TableName, "U_Code", code));
        }
    }
}
