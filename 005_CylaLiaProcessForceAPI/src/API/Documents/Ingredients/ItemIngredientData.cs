/*
 * Maps an item's ingredient data onto DORBEFEN_OIID, keyed by item code and revision, with six
 * child tables (IID1 to IID6) registered in the constructor. Rollup finds the bill of materials
 * for U_ItemCode and U_Revision, then loads the ingredient data of each component line. It scales
 * the component values by quantity ratios and adds them up. Finally it replaces this record's
 * ingredient, nutrient and allergen lines with the totals, leaving classifications, certificates
 * and specifications untouched. Sum and Clear are the helpers it uses for totalling and for
 * emptying a child collection.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    [UDOObject(ObjectTypes.ItemIngredientData, ObjectTypes.IgdData)]
    public partial class ItemIngredientData : UDOBean, IItemIngredientData
    {
        /// <summary>
        /// Rollup writes through these fields directly. Each holds the one instance registered with
        /// the base bean.
        /// </summary>
        private readonly ItemIngredientDataIngredients ingredients;
        private readonly ItemIngredientDataNutrients nutrients;
        private readonly ItemIngredientDataAllergens allergens;
        private readonly ItemIngredientDataClassifications classifications;
        private readonly ItemIngredientDataCertificates certificates;
        private readonly ItemIngredientDataSpecifications specifications;

        public ItemIngredientData(string token) : base(token)
        {
            ingredients = RegisterChild(new ItemIngredientDataIngredients(this), "Ingredients");
            nutrients = RegisterChild(new ItemIngredientDataNutrients(this), "Nutrients");
            allergens = RegisterChild(new ItemIngredientDataAllergens(this), "Allergens");
            classifications = RegisterChild(new ItemIngredientDataClassifications(this), "Classifications");
            certificates = RegisterChild(new ItemIngredientDataCertificates(this), "Certificates");
            specifications = RegisterChild(new ItemIngredientDataSpecifications(this), "Specifications");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItmIgdData"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIID"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Desc { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// U_IgdTmpl holds a template code as text. Rollup does not read it.
        /// </summary>
        public string U_IgdTmpl { get { return Get<string>(); } set { Set(value); } }
        public string U_Category { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IItemIngredientDataIngredients Ingredients
        {
            get { return ingredients; }
        }

        public IItemIngredientDataNutrients Nutrients
        {
            get { return nutrients; }
        }

        public IItemIngredientDataAllergens Allergens
        {
            get { return allergens; }
        }

        public IItemIngredientDataClassifications Classifications
        {
            get { return classifications; }
        }

        public IItemIngredientDataCertificates Certificates
        {
            get { return certificates; }
        }

        public IItemIngredientDataSpecifications Specifications
        {
            get { return specifications; }
        }
    }

    public class ItemIngredientDataIngredients : ChildBeans<IItemIngredientDataIngredients>, IItemIngredientDataIngredients
    {
        public ItemIngredientDataIngredients(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID1"; }
        }

        /// <summary>
        /// Rollup groups lines on U_IgdCode together with U_Condition, so the same ingredient under
        /// two conditions stays as two lines.
        /// </summary>
        public string U_IgdCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Condition { get { return Get<string>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
    }

    public class ItemIngredientDataNutrients : ChildBeans<IItemIngredientDataNutrients>, IItemIngredientDataNutrients
    {
        public ItemIngredientDataNutrients(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID2"; }
        }

        public string U_NutCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
    }

    public class ItemIngredientDataAllergens : ChildBeans<IItemIngredientDataAllergens>, IItemIngredientDataAllergens
    {
        public ItemIngredientDataAllergens(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID3"; }
        }

        public string U_AlgCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemIngredientDataClassifications : ChildBeans<IItemIngredientDataClassifications>, IItemIngredientDataClassifications
    {
        public ItemIngredientDataClassifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID4"; }
        }

        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemIngredientDataCertificates : ChildBeans<IItemIngredientDataCertificates>, IItemIngredientDataCertificates
    {
        public ItemIngredientDataCertificates(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID5"; }
        }

        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CertNum { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_CertDate { get { return Get<DateTime>(); } set { Set(value); } }
        public IngredientClasificationStatus U_Status { get { return Get<IngredientClasificationStatus>(); } set { Set(value); } }
        public DateTime U_StatDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Attachment { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Reads the "LineId" column and is reachable only through the interface, as on ingredient
        /// master data certificates.
        /// </summary>
        int IItemIngredientDataCertificates.U_LineNum { get { return Get<int>("LineId"); } }
    }

    public class ItemIngredientDataSpecifications : ChildBeans<IItemIngredientDataSpecifications>, IItemIngredientDataSpecifications
    {
        public ItemIngredientDataSpecifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID6"; }
        }

        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_StatDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Attachment { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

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
            // When no bill code is found, Rollup returns before any line is cleared, so the
            // existing ingredient, nutrient and allergen lines stay as they were.
            string bomCode = ItemUtils.Technology.GetBomCode(Token, U_ItemCode, U_Revision);
            if (string.IsNullOrEmpty(bomCode))
            {
                ErrorDescription = string.Format("The item {0} has no bill of materials for revision {1}.", U_ItemCode, U_Revision);
                return false;
            }
            var bom = UdoFactoryClass.CreateDocument<IBillOfMaterial>(Token);
            bom.GetByKey(bomCode);
            // A zero bill quantity is treated as 1 so that the division in the factor cannot be by
            // zero. The same rule applies to this record's and each component's U_Quantity.
            double bomQuantity = bom.U_Quantity == 0 ? 1 : bom.U_Quantity;
            var ingredientSums = new Dictionary<string, double>();
            var nutrientSums = new Dictionary<string, double>();
            var allergenCodes = new List<string>();
            // Bill lines with an empty U_ItemCode are skipped. ToList copies the filtered lines
            // before the loop body runs its own queries.
            foreach (IBillOfMaterialItems line in bom.Items.Where(p => !string.IsNullOrEmpty(p.U_ItemCode)).ToList())
            {
                // First looks for ingredient data matching both the component's item and its
                // revision, with a null revision sent as an empty string. If that finds nothing,
                // the next query falls back to the item code alone.
                string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code", new[] { "U_ItemCode", "U_Revision" }, new object[] { line.U_ItemCode, line.U_Revision ?? string.Empty });
                if (string.IsNullOrEmpty(code))
                    code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code", "U_ItemCode", line.U_ItemCode);
                // A component with no ingredient data adds nothing and does not stop the roll-up.
                if (string.IsNullOrEmpty(code))
                    continue;
                var component = new ItemIngredientData(Token);
                component.GetByKey(code);
                // Worked example: bill quantity 10, line U_Result 5, this U_Quantity 2 and
                // component U_Quantity 4 give 5 / 10 * 2 / 4 = 0.25. A component ingredient value
                // of 8 therefore adds 2.
                double factor = line.U_Result / bomQuantity * (U_Quantity == 0 ? 1 : U_Quantity) / (component.U_Quantity == 0 ? 1 : component.U_Quantity);
                // The key joins code and condition with a newline. A null U_Condition becomes
                // "code\n", which splits back to an empty condition further down.
                foreach (var ingredient in component.Ingredients.Where(p => !string.IsNullOrEmpty(p.U_IgdCode)).ToList())
                    Sum(ingredientSums, ingredient.U_IgdCode + "\n" + ingredient.U_Condition, ingredient.U_Value * factor);
                foreach (var nutrient in component.Nutrients.Where(p => !string.IsNullOrEmpty(p.U_NutCode)).ToList())
                    Sum(nutrientSums, nutrient.U_NutCode, nutrient.U_Value * factor);
                // Each new allergen code is checked against the codes already collected and
                // de-duplicated within the component. The list therefore keeps every non-empty
                // code once, in the order it first appears across bill lines.
                allergenCodes.AddRange(component.Allergens.Select(p => p.U_AlgCode).Where(p => !string.IsNullOrEmpty(p) && !allergenCodes.Contains(p)).Distinct().ToList());
            }
            // The lines are cleared only after every component has been read, then rebuilt from
            // the totals. Any manual edits to these three collections are lost.
            Clear(ingredients);
            foreach (var sum in ingredientSums)
            {
                ingredients.Add();
                // Index [0] is the ingredient code and [1] is the condition, which reverses the
                // key built during summing.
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
            // For a missing key, TryGetValue leaves sum at 0, so the first value for a key is
            // stored as is.
            sums.TryGetValue(key, out sum);
            sums[key] = sum + value;
        }

        private static void Clear(ChildBeans lines)
        {
            // Deleting row 0 until Count reaches 0 empties the collection whatever its size. An
            // empty collection does nothing.
            while (lines.Count > 0)
                lines.DelRowAtPos(0);
        }
    }
}
