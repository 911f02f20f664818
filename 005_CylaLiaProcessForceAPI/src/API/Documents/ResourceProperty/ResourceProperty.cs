/*
 * Maps a resource property object onto its header table and one child collection of allowed words.
 * The constructor creates the words collection with this object as its master and registers it,
 * and Words hands out that same instance. Header fields read and write through Get/Set.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ResourceProperty
{
    /// <summary>Resource property (UDO and header DORBEFEN_OPRR) with its words (DORBEFEN_PRR1).</summary>
    public interface IResourceProperty : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string U_RscPrpCode { get; set; }
        string U_RscPrpName { get; set; }
        string U_RscPrpRemarks { get; set; }
        IResourcePropertyWords Words { get; }
    }

    /// <summary>Words a resource property may take (table DORBEFEN_PRR1); as a collection, the current line.</summary>
    public interface IResourcePropertyWords : IUDOChildBean, IEnumerable<IResourcePropertyWords>
    {
        string U_WordCode { get; set; }
    }

    [UDOObject(ObjectTypes.ResourceProperty, ObjectTypes.otResourceProperty, ObjectTypes.tResourceProperty)]
    public class ResourceProperty : UDOBean, IResourceProperty
    {
        private readonly ResourcePropertyWords words;

        public ResourceProperty(string token) : base(token)
        {
            // Unlike the children of Resource, this child is registered without a name argument.
            words = RegisterChild(new ResourcePropertyWords(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ResourceProp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPRR"; }
        }

        /// <summary>
        /// Code is the row key; U_RscPrpCode is a separate code field.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string U_RscPrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscPrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_RscPrpRemarks { get { return Get<string>(); } set { Set(value); } }

        public IResourcePropertyWords Words
        {
            get { return words; }
        }
    }

    public class ResourcePropertyWords : ChildBeans<IResourcePropertyWords>, IResourcePropertyWords
    {
        public ResourcePropertyWords(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRR1"; }
        }

        /// <summary>
        /// Each word line holds one U_WordCode. Resource and routing property lines carry a
        /// U_WordCode field with the same name next to their U_PrpCode.
        /// </summary>
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }
}
