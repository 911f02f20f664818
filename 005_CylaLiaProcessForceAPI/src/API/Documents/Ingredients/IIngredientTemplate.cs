using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient template (UDO and table DORBEFEN_OIGT).</summary>
    public interface IIngredientTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
    }
}
