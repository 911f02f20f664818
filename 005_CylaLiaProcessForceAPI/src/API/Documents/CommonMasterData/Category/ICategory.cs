/*
 * Declares six settable string columns, the five a class declares plus U_ClassCode; the interface
 * has no child collections and no methods.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.CommonMasterData.Category
{
    /// <summary>A plant maintenance category (UDO DORBEFEN_Category).</summary>
    public interface ICategory : IUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_Entity { get; set; }
        string U_OutOfService { get; set; }
        string U_ClassCode { get; set; }
    }
}
