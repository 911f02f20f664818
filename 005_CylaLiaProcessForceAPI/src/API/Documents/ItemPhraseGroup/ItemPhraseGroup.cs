/*
 * Gives typed access to an item phrase group record: a header of five string fields and no child
 * table. It has the same fields as the item group group record, and its UDO code and header table
 * share the name DORBEFEN_ItemPhGrp.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemPhraseGroup
{
    /// <summary>Item phrase group (UDO DORBEFEN_ItemPhGrp, header DORBEFEN_ItemPhGrp; fields as the database part declares them).</summary>
    public interface IItemPhraseGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_GrpName { get; set; }
        string U_GrpDescription { get; set; }
    }

    [UDOObject(ObjectTypes.ItemPhraseGroup, ObjectTypes.PF_ItemPhraseGroup)]
    public class ItemPhraseGroup : UDOBean, IItemPhraseGroup
    {
        /// <summary>
        /// Only the token goes to the base; nothing else is set up.
        /// </summary>
        public ItemPhraseGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItemPhGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ItemPhGrp"; }
        }

        /// <summary>
        /// Each accessor hands the base only the value or the requested type, so which field it
        /// reaches is left to the base class.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpDescription { get { return Get<string>(); } set { Set(value); } }
    }
}
