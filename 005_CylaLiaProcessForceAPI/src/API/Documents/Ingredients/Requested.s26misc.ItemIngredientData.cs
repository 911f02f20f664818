using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    public partial interface IItemIngredientData
    {
        /// <summary>
        /// Rolls the ingredient data of the components of the item's bill of materials up into this item
        /// (the item ingredient data screen's Calculate); false, with ErrorDescription, when the item has no bill.
        /// </summary>
        bool Rollup();
    }

    public partial class ItemIngredientData
    {
        // Each value is an amount per the data's quantity (U_Quantity, 1 when empty): a component line adds its
        // values times (line quantity / bill quantity) * (this quantity / component data quantity); ingredients
        // are summed per code and condition, nutrients per code, allergens are the components' together.
        public bool Rollup()
        {
            string bomCode = ItemUtils.Technology.GetBomCode(Token, U_ItemCode, U_Revision);
            if (string.IsNullOrEmpty(bomCode))
            {
                ErrorDescription = string.Format("The item {0} has no bill of materials for revision {1}.", U_ItemCode, U_Revision);
                return false;
            }
            var bom = UdoFactoryClass.CreateDocument<IBillOfMaterial>(Token);
            bom.GetByKey(bomCode);
            double bomQuantity = bom.U_Quantity == 0 ? 1 : bom.U_Quantity;
            var ingredientSums = new Dictionary<string, double>();
            var nutrientSums = new Dictionary<string, double>();
            var allergenCodes = new List<string>();
            foreach (IBillOfMaterialItems line in bom.Items.Where(p => !string.IsNullOrEmpty(p.U_ItemCode)).ToList())
            {
                string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code", new[] { "U_ItemCode", "U_Revision" }, new object[] { line.U_ItemCode, line.U_Revision ?? string.Empty });
                if (string.IsNullOrEmpty(code))
                    code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code", "U_ItemCode", line.U_ItemCode);
                if (string.IsNullOrEmpty(code))
                    continue;
                var component = new ItemIngredientData(Token);
                component.GetByKey(code);
                double factor = line.U_Result / bomQuantity * (U_Quantity == 0 ? 1 : U_Quantity) / (component.U_Quantity == 0 ? 1 : component.U_Quantity);
                foreach (var ingredient in component.Ingredients.Where(p => !string.IsNullOrEmpty(p.U_IgdCode)).ToList())
                    Sum(ingredientSums, ingredient.U_IgdCode + "\n" + ingredient.U_Condition, ingredient.U_Value * factor);
                foreach (var nutrient in component.Nutrients.Where(p => !string.IsNullOrEmpty(p.U_NutCode)).ToList())
                    Sum(nutrientSums, nutrient.U_NutCode, nutrient.U_Value * factor);
                allergenCodes.AddRange(component.Allergens.Select(p => p.U_AlgCode).Where(p => !string.IsNullOrEmpty(p) && !allergenCodes.Contains(p)).Distinct().ToList());
            }
            Clear(ingredients);
            foreach (var sum in ingredientSums)
            {
                ingredients.Add();
                ingredients.U_IgdCode = sum.Key.Split('\n')[0];
                ingredients.U_Condition = sum.Key.Split('\n')[1];
                ingredients.U_Value = sum.Value;
            }
            Clear(nutrients);
            foreach (var sum in nutrientSums)
            {
                nutrients.Add();
                nutrients.U_NutCode = sum.Key;
                nutrients.U_Value = sum.Value;
            }
            Clear(allergens);
            foreach (string allergen in allergenCodes)
            {
                allergens.Add();
                allergens.U_AlgCode = allergen;
            }
            return true;
        }

        private static void Sum(Dictionary<string, double> sums, string key, double value)
        {
            double sum;
            sums.TryGetValue(key, out sum);
            sums[key] = sum + value;
        }

        private static void Clear(ChildBeans lines)
        {
            while (lines.Count > 0)
                lines.DelRowAtPos(0);
        }
    }
}
