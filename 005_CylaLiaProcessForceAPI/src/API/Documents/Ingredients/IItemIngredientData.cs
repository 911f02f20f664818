using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient data of an item (UDO DORBEFEN_ItmIgdData, header DORBEFEN_OIID).</summary>
    public partial interface IItemIngredientData : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        string U_Revision { get; set; }
        string U_Desc { get; set; }
        double U_Quantity { get; set; }
        string U_IgdTmpl { get; set; }
        string U_Category { get; set; }
        string U_Remarks { get; set; }
        IItemIngredientDataIngredients Ingredients { get; }
        IItemIngredientDataNutrients Nutrients { get; }
        IItemIngredientDataAllergens Allergens { get; }
        IItemIngredientDataClassifications Classifications { get; }
        IItemIngredientDataCertificates Certificates { get; }
        IItemIngredientDataSpecifications Specifications { get; }
    }

    /// <summary>Ingredients lines (table DORBEFEN_IID1); as a collection, the current line.</summary>
    public interface IItemIngredientDataIngredients : IUDOChildBean, IEnumerable<IItemIngredientDataIngredients>
    {
        string U_IgdCode { get; set; }
        string U_Condition { get; set; }
        double U_Value { get; set; }
    }

    /// <summary>Nutrients lines (table DORBEFEN_IID2); as a collection, the current line.</summary>
    public interface IItemIngredientDataNutrients : IUDOChildBean, IEnumerable<IItemIngredientDataNutrients>
    {
        string U_NutCode { get; set; }
        double U_Value { get; set; }
    }

    /// <summary>Allergens lines (table DORBEFEN_IID3); as a collection, the current line.</summary>
    public interface IItemIngredientDataAllergens : IUDOChildBean, IEnumerable<IItemIngredientDataAllergens>
    {
        string U_AlgCode { get; set; }
    }

    /// <summary>Classifications lines (table DORBEFEN_IID4); as a collection, the current line.</summary>
    public interface IItemIngredientDataClassifications : IUDOChildBean, IEnumerable<IItemIngredientDataClassifications>
    {
        string U_ClassCode { get; set; }
    }

    /// <summary>Certificates lines (table DORBEFEN_IID5); as a collection, the current line.</summary>
    public interface IItemIngredientDataCertificates : IUDOChildBean, IEnumerable<IItemIngredientDataCertificates>
    {
        string U_BPCode { get; set; }
        string U_CertNum { get; set; }
        DateTime U_CertDate { get; set; }
        IngredientClasificationStatus U_Status { get; set; }
        DateTime U_StatDate { get; set; }
        string U_Attachment { get; set; }
        string U_Remarks { get; set; }
        string U_ClassCode { get; set; }
        /// <summary>The line's number in the document (its LineId).</summary>
        int U_LineNum { get; }
    }

    /// <summary>Specifications lines (table DORBEFEN_IID6); as a collection, the current line.</summary>
    public interface IItemIngredientDataSpecifications : IUDOChildBean, IEnumerable<IItemIngredientDataSpecifications>
    {
        string U_BPCode { get; set; }
        string U_Status { get; set; }
        DateTime U_StatDate { get; set; }
        string U_Attachment { get; set; }
        string U_Remarks { get; set; }
    }
}
