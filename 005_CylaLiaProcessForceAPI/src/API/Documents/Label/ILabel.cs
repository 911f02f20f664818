using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Label
{
    /// <summary>Label (UDO DORBEFEN_Label, table DORBEFEN_OLAB).</summary>
    public interface ILabel : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_LabelCode { get; set; }
        string U_LabelName { get; set; }
        string U_Remarks { get; set; }
    }
}
