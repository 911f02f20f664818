/*
 * Declares the six header fields of an ingredient classification record in table DORBEFEN_OICS,
 * among them its class type; it has no line collections.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient classification (UDO and table DORBEFEN_OICS).</summary>
    public interface IIngredientClassification : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Desc { get; set; }
        string U_ClassType { get; set; }
        string U_Remarks { get; set; }
    }
}
