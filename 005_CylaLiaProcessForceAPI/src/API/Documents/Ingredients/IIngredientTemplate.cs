/*
 * Declares the ingredient template in table DORBEFEN_OIGT with two line collections: ingredients
 * in DORBEFEN_IGT1 and nutrients in DORBEFEN_IGT2. An ingredient line carries a value with its
 * unit, two dates, a business partner and a specification reference. A nutrient line carries a
 * nutrient code and a value.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient template (UDO and table DORBEFEN_OIGT).</summary>
    public partial interface IIngredientTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
        IIngredientTemplateIngredients Ingredients { get; }
        IIngredientTemplateNutrients Nutrients { get; }
    }

    /// <summary>Ingredients lines (table DORBEFEN_IGT1); as a collection, the current line.</summary>
    public interface IIngredientTemplateIngredients : IUDOChildBean, IEnumerable<IIngredientTemplateIngredients>
    {
        string U_IgdCode { get; set; }
        double U_Value { get; set; }
        string U_Uom { get; set; }
        DateTime U_ValidFrom { get; set; }
        DateTime U_ValidTo { get; set; }
        string U_BPCode { get; set; }
        string U_SpecRef { get; set; }
        /// <summary>
        /// Unlike the U_ fields above, IngredientCode and CategoryCode are get-only, so no caller
        /// can set them through this interface.
        /// </summary>
        string IngredientCode { get; }
        string CategoryCode { get; }
    }

    /// <summary>Nutrients lines (table DORBEFEN_IGT2); as a collection, the current line.</summary>
    public interface IIngredientTemplateNutrients : IUDOChildBean, IEnumerable<IIngredientTemplateNutrients>
    {
        string U_NutCode { get; set; }
        double U_Value { get; set; }
        /// <summary>
        /// Get-only, like the two codes on the ingredient lines; only U_NutCode and U_Value can be
        /// set.
        /// </summary>
        string Category { get; }
    }
}
