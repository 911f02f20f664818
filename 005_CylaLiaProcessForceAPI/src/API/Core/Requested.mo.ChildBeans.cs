using System;

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface IUDOChildBean
    {
        /// <summary>The current row's line number (its LineId, where the row's table has no U_LineNum of its own; a U_LineNum the table's definition leaves untyped reads as text from a form).</summary>
        int U_LineNum { get; set; }
    }

    public abstract partial class ChildBeans
    {
        int IUDOChildBean.U_LineNum
        {
            get { return Convert.ToInt32(Get<object>(FieldDictionary.ContainsKey("U_LineNum") ? "U_LineNum" : "LineId") ?? 0); }
            set { Set(value, FieldDictionary.ContainsKey("U_LineNum") ? "U_LineNum" : "LineId"); }
        }
    }
}
