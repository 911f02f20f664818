/*
 * Declares the print label definition record and binds it to its UDO. The bean holds no state of
 * its own: every property is a typed pass-through to the inherited Get and Set, and the
 * constructor only hands the token to the UDOBean base.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PrintLabelDefinition
{
    /// <summary>Print label definition: which label goes to which printer, how many copies, and the
    /// user query that gives its data (UDO and header DORBEFEN_OPLD; fields as the database part declares them).</summary>
    public interface IPrintLabelDefinition : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_DefCode { get; set; }
        string U_LblCode { get; set; }
        string U_PrtCode { get; set; }
        int U_Quantity { get; set; }
        int U_UsrQueryIntKey { get; set; }
        int U_UsrQueryCategory { get; set; }
        string U_UserQueryName { get; set; }
        int U_UsrQueryObjType { get; set; }
    }

    [UDOObject(ObjectTypes.DORBEFEN_OPLD, ObjectTypes.PrintLabelDefinition, ObjectTypes.cPF_UDO_PrintLabelDefinition, ObjectTypes.udoPrintLabelDefinition)]
    public class PrintLabelDefinition : UDOBean, IPrintLabelDefinition
    {
        public PrintLabelDefinition(string token) : base(token)
        {
        }

        /// <summary>
        /// The UDO code and the table name are the same string here, unlike in Trade or Complaint,
        /// but each override stands alone, so changing one does not change the other.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OPLD"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPLD"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_DefCode { get { return Get<string>(); } set { Set(value); } }
        public string U_LblCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrtCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The copy count and the user query's key, category and object type are typed int and go
        /// through Get&lt;int&gt;; the label, printer, definition and query name are strings.
        /// </summary>
        public int U_Quantity { get { return Get<int>(); } set { Set(value); } }
        public int U_UsrQueryIntKey { get { return Get<int>(); } set { Set(value); } }
        public int U_UsrQueryCategory { get { return Get<int>(); } set { Set(value); } }
        public string U_UserQueryName { get { return Get<string>(); } set { Set(value); } }
        public int U_UsrQueryObjType { get { return Get<int>(); } set { Set(value); } }
    }
}
