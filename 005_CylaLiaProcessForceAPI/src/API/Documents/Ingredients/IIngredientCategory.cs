/*
 * Declares the five header fields of an ingredient category record in table DORBEFEN_OIGC; it has
 * no line collections.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient category (UDO and table DORBEFEN_OIGC).</summary>
    public interface IIngredientCategory : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
    }
}
