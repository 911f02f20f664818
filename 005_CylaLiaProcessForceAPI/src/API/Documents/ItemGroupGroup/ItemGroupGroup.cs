/*
 * Gives typed access to an item group group record: a header of five string fields with no child
 * table. The UDO code and the header table share the one name DORBEFEN_ItemGrpGrp.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemGroupGroup
{
    /// <summary>Item group group (UDO DORBEFEN_ItemGrpGrp, header DORBEFEN_ItemGrpGrp; fields as the database part declares them).</summary>
    public interface IItemGroupGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_GrpName { get; set; }
        string U_GrpDescription { get; set; }
    }

    [UDOObject(ObjectTypes.ItemGroupGroup)]
    public class ItemGroupGroup : UDOBean, IItemGroupGroup
    {
        /// <summary>
        /// Only the token is passed to the base; no child is registered.
        /// </summary>
        public ItemGroupGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItemGrpGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ItemGrpGrp"; }
        }

        /// <summary>
        /// The accessors give the base nothing but the value or the requested type, so which field
        /// each reaches is left to the base class.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpDescription { get { return Get<string>(); } set { Set(value); } }
    }
}
