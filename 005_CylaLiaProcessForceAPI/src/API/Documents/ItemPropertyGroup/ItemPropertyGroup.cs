/*
 * Maps the item property group UDO DORBEFEN_ItemPrpGrp onto typed properties: header fields of
 * DORBEFEN_OIPG, plus a child collection of subgroup lines in DORBEFEN_IPG1. Each property reads
 * and writes its column through the bean's Get and Set. The class is declared in two partial parts
 * in this file. The constructor in the first part assigns the subgroups field declared in the
 * second and registers the child under the name "Subgroups", so the collection exists from
 * construction on.
 */
using CylaLia.ProcessForce.API.Core;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Documents.ItemPropertyGroup
{
    /// <summary>Item property group (UDO DORBEFEN_ItemPrpGrp, header DORBEFEN_OIPG; fields as the database part declares them).</summary>
    public partial interface IItemPropertyGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_GrpName { get; set; }
        string U_GrpDescription { get; set; }
    }

    [UDOObject(ObjectTypes.ItemPropertyGroup)]
    public partial class ItemPropertyGroup : UDOBean, IItemPropertyGroup
    {
        public ItemPropertyGroup(string token) : base(token)
        {
            // The field is readonly, so the constructor is the only place it can be assigned, and
            // Subgroups hands out this same child instance for the bean's whole life.
            subgroups = RegisterChild(new ItemPropertyGroupSubgroups(this), "Subgroups");
        }

        /// <summary>
        /// UDOCode and TableName differ here: the object is DORBEFEN_ItemPrpGrp, while its header
        /// rows are in DORBEFEN_OIPG.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_ItemPrpGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIPG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpDescription { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemPropertyGroup
{
    public partial interface IItemPropertyGroup
    {
        IItemPropertyGroupSubgroups Subgroups { get; }
    }

    /// <summary>Subgroups lines of an item property group (table DORBEFEN_IPG1); as a collection, the current line.</summary>
    public interface IItemPropertyGroupSubgroups : IUDOChildBean, IEnumerable<IItemPropertyGroupSubgroups>
    {
        /// <summary>The line's number in the group (its LineId).</summary>
        int U_LineNum { get; }
        string U_SubGrpCode { get; set; }
        string U_SubGrpName { get; set; }
        string U_SubGrpDescription { get; set; }
    }

    public partial class ItemPropertyGroup
    {
        private readonly ItemPropertyGroupSubgroups subgroups;

        public IItemPropertyGroupSubgroups Subgroups
        {
            get { return subgroups; }
        }
    }

    /// <summary>
    /// U_LineNum is implemented explicitly, so it can be reached only through
    /// IItemPropertyGroupSubgroups; it has no setter, and unlike the other fields it passes the
    /// column name LineId to Get.
    /// </summary>
    public class ItemPropertyGroupSubgroups : ChildBeans<IItemPropertyGroupSubgroups>, IItemPropertyGroupSubgroups
    {
        // Not a column of its own: the line number is the line's LineId (kept out of the field list).
        int IItemPropertyGroupSubgroups.U_LineNum { get { return Get<int>("LineId"); } }

        public ItemPropertyGroupSubgroups(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IPG1"; }
        }

        public string U_SubGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_SubGrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_SubGrpDescription { get { return Get<string>(); } set { Set(value); } }
    }
}
