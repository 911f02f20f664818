using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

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
