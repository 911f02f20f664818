/*
 * Maps ingredient templates onto DORBEFEN_OIGT, with ingredient lines (IGT1) and nutrient lines
 * (IGT2) registered as children in the constructor. Lines store codes (U_IgdCode, U_NutCode), and
 * their computed properties query the ingredient master table "@DORBEFEN_OIMD", the category table
 * "@DORBEFEN_OIGC" or the nutrient table "@DORBEFEN_ONUT" on every read. GetByTmplCode loads a
 * template by its U_Code by first looking up its Code key.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    // UDO code as the database part registers it (IngredientTempleteTable).
    [UDOObject(ObjectTypes.IngredientTemplate, ObjectTypes.DORBEFEN_OIGT, ObjectTypes.udt_ProductionIngredientGroup, ObjectTypes.IgdTmpl)]
    public partial class IngredientTemplate : UDOBean, IIngredientTemplate
    {
        private readonly IngredientTemplateIngredients ingredients;
        private readonly IngredientTemplateNutrients nutrients;

        public IngredientTemplate(string token) : base(token)
        {
            // Both children share this bean as master, and their queries use its Token.
            ingredients = RegisterChild(new IngredientTemplateIngredients(this), "Ingredients");
            nutrients = RegisterChild(new IngredientTemplateNutrients(this), "Nutrients");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_IgdTemplate"; }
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

        public IIngredientTemplateIngredients Ingredients
        {
            get { return ingredients; }
        }

        public IIngredientTemplateNutrients Nutrients
        {
            get { return nutrients; }
        }
    }

    public class IngredientTemplateIngredients : ChildBeans<IIngredientTemplateIngredients>, IIngredientTemplateIngredients
    {
        public IngredientTemplateIngredients(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IGT1"; }
        }

        public string U_IgdCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
        public string U_Uom { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_ValidFrom { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ValidTo { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_SpecRef { get { return Get<string>(); } set { Set(value); } }

        /// <summary>The key (Code) of the line's ingredient master data (found by its U_Code); empty when none.</summary>
        public string IngredientCode
        {
            // Turns the line's ingredient U_Code into the ingredient master data's Code key. The
            // query uses the same table that IngredientMasterData.TableName names, prefixed with
            // "@".
            get { return MasterDataHelper.GetMasterDataCode(MasterBean.Token, "@DORBEFEN_OIMD", "U_Code", U_IgdCode); }
        }

        /// <summary>The key (Code) of the category of the line's ingredient; empty when none.</summary>
        public string CategoryCode
        {
            get
            {
                // This is a two-step lookup. It reads the ingredient's U_Category by U_Code, then
                // turns that category U_Code into the category's Code. An empty category skips the
                // second query and gives string.Empty.
                string category = MasterDataHelper.GetMasterDataSingleValue(MasterBean.Token, "@DORBEFEN_OIMD", "U_Category", "U_Code", U_IgdCode);
                return string.IsNullOrEmpty(category) ? string.Empty : MasterDataHelper.GetMasterDataCode(MasterBean.Token, "@DORBEFEN_OIGC", "U_Code", category);
            }
        }
    }

    public class IngredientTemplateNutrients : ChildBeans<IIngredientTemplateNutrients>, IIngredientTemplateNutrients
    {
        public IngredientTemplateNutrients(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IGT2"; }
        }

        public string U_NutCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }

        /// <summary>The category (its U_Code) of the line's nutrient; empty when none.</summary>
        public string Category
        {
            // Returns the nutrient's U_CatCode value as stored and does not convert it to a
            // category key, unlike CategoryCode on ingredient lines.
            get { return MasterDataHelper.GetMasterDataSingleValue(MasterBean.Token, "@DORBEFEN_ONUT", "U_CatCode", "U_Code", U_NutCode); }
        }
    }
}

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
            // The result of the code-to-key lookup goes straight to GetByKey with no empty check,
            // so the return value is GetByKey's for whatever key the helper returns.
            return GetByKey(CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(Token, "@" + TableName, "U_Code", code));
        }
    }
}
