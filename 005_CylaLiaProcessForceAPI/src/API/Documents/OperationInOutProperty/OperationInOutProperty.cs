/*
 * Models a property that an operation's inputs and outputs can carry, together with the words it
 * may take. It is a UDO bean over table DORBEFEN_OIOP with one child collection over
 * DORBEFEN_IOP1, created and registered in the constructor and handed out through Words. The UDO
 * code and the table name differ, so each override must keep its own value.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OperationInOutProperty
{
    /// <summary>Property of an operation's inputs/outputs (UDO and header DORBEFEN_OIOP) with its words (DORBEFEN_IOP1).</summary>
    public interface IOperationInOutProperty : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string U_PrpCode { get; set; }
        string U_PrpName { get; set; }
        string U_Remarks { get; set; }
        IOperationInOutPropertyWords Words { get; }
    }

    /// <summary>Words the property may take (table DORBEFEN_IOP1); as a collection, the current line.</summary>
    public interface IOperationInOutPropertyWords : IUDOChildBean, IEnumerable<IOperationInOutPropertyWords>
    {
        string U_WordCode { get; set; }
    }

    /// <summary>
    /// The attribute lists three object types for this one class.
    /// </summary>
    [UDOObject(ObjectTypes.OperationInOutProperty, ObjectTypes.IOperationInOutProperty, ObjectTypes.AssemblyResult_oop)]
    public class OperationInOutProperty : UDOBean, IOperationInOutProperty
    {
        private readonly OperationInOutPropertyWords words;

        public OperationInOutProperty(string token) : base(token)
        {
            // Registered without a name, unlike the children of Operation, and kept for the Words
            // property.
            words = RegisterChild(new OperationInOutPropertyWords(this));
        }

        public override string UDOCode
        {
            // This differs from the table name below, which the bean uses for the header table.
            get { return "DORBEFEN_OIOP_CODE"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIOP"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Returns the registered instance, so word lines added through it belong to this property.
        /// </summary>
        public IOperationInOutPropertyWords Words
        {
            get { return words; }
        }
    }

    /// <summary>
    /// Word lines; as with the other child collections, each accessor works on the current line.
    /// </summary>
    public class OperationInOutPropertyWords : ChildBeans<IOperationInOutPropertyWords>, IOperationInOutPropertyWords
    {
        public OperationInOutPropertyWords(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IOP1"; }
        }

        /// <summary>
        /// Each word line holds only the word's code.
        /// </summary>
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }
}
