/*
 * Declares five settable string columns and nothing else; unlike the costing interfaces, it
 * extends only IUDOBean, not UIUDOBean.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.CommonMasterData.Class
{
    /// <summary>A plant maintenance class (UDO DORBEFEN_Class).</summary>
    public interface IClass : IUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_Entity { get; set; }
        string U_OutOfService { get; set; }
    }
}
