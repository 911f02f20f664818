/*
 * Gives typed access to an item property record with two child tables, its words and its related
 * business partners. The constructor registers both children with the base, and the class hands
 * them out only through their interface types. The partner lines reuse the shared business partner
 * relation lines, with their own table and a base line fixed at zero. Header fields go through the
 * base's Get and Set, all of them strings except the integer U_SubGrpLineNo.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.API.Documents.ItemProperty
{
    /// <summary>Item property (UDO and header DORBEFEN_OIPR) with its words (DORBEFEN_IPR1); fields as
    /// the database part declares them.</summary>
    public interface IItemProperty : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_PrpCode { get; set; }
        string U_PrpName { get; set; }
        string U_PrpDesc { get; set; }
        string U_UoM { get; set; }
        string U_GrpCode { get; set; }
        int U_SubGrpLineNo { get; set; }
        string U_IsQcTesting { get; set; }
        string U_ProdOrders { get; set; }
        string U_ShipDoc { get; set; }
        string U_PickLists { get; set; }
        string U_MSDS { get; set; }
        string U_PurOrders { get; set; }
        string U_Returns { get; set; }
        string U_Other { get; set; }
        IItemPropertyWords Words { get; }
        IBusinessPartnerRelations BusinessPartnerRelations { get; }
    }

    /// <summary>Words an item property may take (table DORBEFEN_IPR1); as a collection, the current line.</summary>
    public interface IItemPropertyWords : IUDOChildBean, IEnumerable<IItemPropertyWords>
    {
        string U_WordCode { get; set; }
    }

    [UDOObject(ObjectTypes.ItemProperty, ObjectTypes.DORBEFEN_OIPR, ObjectTypes.ttItemProperty, ObjectTypes.ITEM_PROPERTY, ObjectTypes.PF_ItemProperty_UDO)]
    public class ItemProperty : UDOBean, IItemProperty
    {
        /// <summary>
        /// Both children are readonly and created once in the constructor, so every read of Words
        /// or BusinessPartnerRelations returns the same object.
        /// </summary>
        private readonly ItemPropertyWords words;
        private readonly ItemPropertyBusinessPartnerRelations businessPartnerRelations;

        public ItemProperty(string token) : base(token)
        {
            // Each child receives this record as its master and is registered with the base before
            // the constructor returns, so both exist before any field or line is touched.
            words = RegisterChild(new ItemPropertyWords(this));
            businessPartnerRelations = RegisterChild(new ItemPropertyBusinessPartnerRelations(this));
        }

        /// <summary>
        /// Unlike the item group and item phrase records, the UDO code and the header table share
        /// one name here.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OIPR"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIPR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_SubGrpLineNo is the only header field typed int, so it goes through Get&lt;int&gt;
        /// rather than Get&lt;string&gt;.
        /// </summary>
        public int U_SubGrpLineNo { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// U_IsQcTesting is held as a string, not as the YesNoType the preferred vendor lines use
        /// for their flag, so callers compare its raw value.
        /// </summary>
        public string U_IsQcTesting { get { return Get<string>(); } set { Set(value); } }
        public string U_ProdOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_ShipDoc { get { return Get<string>(); } set { Set(value); } }
        public string U_PickLists { get { return Get<string>(); } set { Set(value); } }
        public string U_MSDS { get { return Get<string>(); } set { Set(value); } }
        public string U_PurOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_Returns { get { return Get<string>(); } set { Set(value); } }
        public string U_Other { get { return Get<string>(); } set { Set(value); } }

        public IItemPropertyWords Words
        {
            get { return words; }
        }

        public IBusinessPartnerRelations BusinessPartnerRelations
        {
            get { return businessPartnerRelations; }
        }
    }

    /// <summary>
    /// Only the table name and the word code are added here; the handling of lines comes from
    /// ChildBeans.
    /// </summary>
    public class ItemPropertyWords : ChildBeans<IItemPropertyWords>, IItemPropertyWords
    {
        public ItemPropertyWords(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IPR1"; }
        }

        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>Business partners related to the item property (table DORBEFEN_IPR2).</summary>
    public class ItemPropertyBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        /// <summary>
        /// The lines hang from this property record through the master bean handed on to
        /// BusinessPartnerRelationsLines.
        /// </summary>
        public ItemPropertyBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Only the table is overridden; the partner fields and line handling come from
        /// BusinessPartnerRelationsLines.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_IPR2"; }
        }

        // The property's partner lines hang under no line of it.
        int IBusinessPartnerRelationsThridLevel.U_BaseLineNum { get { return 0; } set { } }
    }
}
