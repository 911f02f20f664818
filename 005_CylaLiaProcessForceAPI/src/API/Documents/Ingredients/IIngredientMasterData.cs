using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient master data (UDO and table DORBEFEN_OIMD).</summary>
    public partial interface IIngredientMasterData : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_AltCode { get; set; }
        string U_Desc { get; set; }
        string U_Category { get; set; }
        string U_UoM { get; set; }
        string U_Remarks { get; set; }
        IIngredientMasterDataAllergens Allergens { get; }
        IIngredientMasterDataClassifications Classifications { get; }
        IIngredientMasterDataCertificates Certificates { get; }
        IIngredientMasterDataSpecifications Specifications { get; }
    }

    /// <summary>Allergens lines (table DORBEFEN_IMD1); as a collection, the current line.</summary>
    public interface IIngredientMasterDataAllergens : IUDOChildBean, IEnumerable<IIngredientMasterDataAllergens>
    {
        string U_AlgCode { get; set; }
    }

    /// <summary>Classifications lines (table DORBEFEN_IMD2); as a collection, the current line.</summary>
    public interface IIngredientMasterDataClassifications : IUDOChildBean, IEnumerable<IIngredientMasterDataClassifications>
    {
        string U_ClassCode { get; set; }
    }

    /// <summary>Certificates lines (table DORBEFEN_IMD3); as a collection, the current line.</summary>
    public interface IIngredientMasterDataCertificates : IUDOChildBean, IEnumerable<IIngredientMasterDataCertificates>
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
        /// <summary>The name of the line's business partner (U_BPCode).</summary>
        string BusinessPartnerName { get; }
    }

    /// <summary>Specifications lines (table DORBEFEN_IMD4); as a collection, the current line.</summary>
    public interface IIngredientMasterDataSpecifications : IUDOChildBean, IEnumerable<IIngredientMasterDataSpecifications>
    {
        string U_BPCode { get; set; }
        string U_SpecNum { get; set; }
        DateTime U_SpecDate { get; set; }
        string U_Status { get; set; }
        DateTime U_StatDate { get; set; }
        string U_Attachment { get; set; }
        string U_Remarks { get; set; }
    }
}
