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
        /// <summary>The object's table, under which its file is kept (with its code).</summary>
        string UdoTableName { get; }
        /// <summary>The path of the file kept for the label, as it was chosen; empty when none is.</summary>
        string DS_FileName { get; }
    }
}
