/*
 * Declares the nutrient master-data contract: header fields and GetByCode, which takes a code and
 * returns an int. Template nutrient lines read U_CatCode from the matching "@DORBEFEN_ONUT" table.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Nutrient master data (UDO and table DORBEFEN_ONUT).</summary>
    public interface INutrient : IUDOBean, UIUDOBean
    {
        int GetByCode(string code);
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Desc { get; set; }
        string U_UoM { get; set; }
        string U_CatCode { get; set; }
        string U_AltCode { get; set; }
        string U_Remarks { get; set; }
    }
}
