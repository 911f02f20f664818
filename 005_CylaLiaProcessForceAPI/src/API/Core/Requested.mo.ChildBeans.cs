namespace CylaLia.ProcessForce.API.Core
{
    public partial interface IUDOChildBean
    {
        /// <summary>The current row's line number (its LineId, where the row's table has no U_LineNum of its own).</summary>
        int U_LineNum { get; set; }
    }

    public abstract partial class ChildBeans
    {
        int IUDOChildBean.U_LineNum
        {
            get { return Get<int>(FieldDictionary.ContainsKey("U_LineNum") ? "U_LineNum" : "LineId"); }
            set { Set(value, FieldDictionary.ContainsKey("U_LineNum") ? "U_LineNum" : "LineId"); }
        }
    }
}
