/*
 * Declares and implements the wordbook entry as a UDO bean with no child lines. The interface
 * lists its header fields, and the class passes each one through the base class's Get and Set.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Wordbook
{
    /// <summary>Wordbook entry: a word and the kinds of property it may be used for (UDO and header
    /// DORBEFEN_OWRD; fields as the database part declares them).</summary>
    public interface IWordbook : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_WordCode { get; set; }
        string U_WordName { get; set; }
        string U_WordRemarks { get; set; }
        /// <summary>
        /// The five ...Prop fields are plain strings, one for each kind of use the summary names;
        /// nothing here limits what they hold.
        /// </summary>
        string U_ItemProp { get; set; }
        string U_TestProp { get; set; }
        string U_RscProp { get; set; }
        string U_OperProp { get; set; }
        string U_OperIoProp { get; set; }
    }

    /// <summary>
    /// Two object types are listed for this one class.
    /// </summary>
    [UDOObject(ObjectTypes.DORBEFEN_Wordbook, ObjectTypes.PF_Wordbook)]
    public class Wordbook : UDOBean, IWordbook
    {
        public Wordbook(string token) : base(token)
        {
        }

        /// <summary>
        /// The UDO code and the table name differ: the object is DORBEFEN_Wordbook, while its rows
        /// sit in DORBEFEN_OWRD.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_Wordbook"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OWRD"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WordName { get { return Get<string>(); } set { Set(value); } }
        public string U_WordRemarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemProp { get { return Get<string>(); } set { Set(value); } }
        public string U_TestProp { get { return Get<string>(); } set { Set(value); } }
        public string U_RscProp { get { return Get<string>(); } set { Set(value); } }
        public string U_OperProp { get { return Get<string>(); } set { Set(value); } }
        public string U_OperIoProp { get { return Get<string>(); } set { Set(value); } }
    }
}
