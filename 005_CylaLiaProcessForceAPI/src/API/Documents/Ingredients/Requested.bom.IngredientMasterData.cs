using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    public partial interface IIngredientMasterData
    {
        /// <summary>The ingredient's category (the category whose U_Code is U_Category), read when asked.</summary>
        IIngredientCategory IngredientCategory { get; }
    }

    public partial class IngredientMasterData
    {
        public IIngredientCategory IngredientCategory
        {
            get
            {
                var category = new IngredientCategory(Token);
                string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + category.TableName, "Code", "U_Code", U_Category);
                if (!string.IsNullOrEmpty(code))
                {
                    category.GetByKey(code);
                }
                return category;
            }
        }
    }

    public partial interface IAllergen
    {
        /// <summary>Reads the allergen whose U_Code is the allergen code given (an ingredient's or item's U_AlgCode); 0 when found.</summary>
        int GetByAlgCode(string algCode);
    }

    public partial class Allergen
    {
        public int GetByAlgCode(string algCode)
        {
            string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code", "U_Code", algCode);
            if (string.IsNullOrEmpty(code))
            {
                ErrorDescription = string.Format("The allergen {0} does not exist.", algCode);
                return -1;
            }
            return GetByKey(code);
        }
    }
}
