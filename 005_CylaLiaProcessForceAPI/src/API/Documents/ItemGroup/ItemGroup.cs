/*
 * Gives typed access to an item group record. The interface lists its thirteen string header
 * fields, and the class binds them to the UDO code and header table returned below. Each property
 * reads and writes through the base's Get and Set. No child table is registered, so the record is
 * a header only.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemGroup
{
    /// <summary>Item group (UDO DORBEFEN_OIGroup, header DORBEFEN_OIGR; fields as the database part declares them).</summary>
    public interface IItemGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_GrpName { get; set; }
        string U_ProdOrders { get; set; }
        string U_GGrpCode { get; set; }
        string U_ShipDoc { get; set; }
        string U_PickLists { get; set; }
        string U_MSDS { get; set; }
        string U_PurOrders { get; set; }
        string U_Returns { get; set; }
        string U_Other { get; set; }
        string U_Remarks { get; set; }
    }

    [UDOObject(ObjectTypes.ItemGroup)]
    public class ItemGroup : UDOBean, IItemGroup
    {
        /// <summary>
        /// The token goes to the base unchanged; with no child tables there is nothing else to set
        /// up.
        /// </summary>
        public ItemGroup(string token) : base(token)
        {
        }

        /// <summary>
        /// The UDO code (DORBEFEN_OIGroup) and the header table (DORBEFEN_OIGR) differ here, so
        /// each override must keep its own name rather than one being copied from the other.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OIGroup"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIGR"; }
        }

        /// <summary>
        /// Each accessor hands the base only the value or the requested type, so which field it
        /// reaches is left to the base class.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_ProdOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_GGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ShipDoc { get { return Get<string>(); } set { Set(value); } }
        public string U_PickLists { get { return Get<string>(); } set { Set(value); } }
        public string U_MSDS { get { return Get<string>(); } set { Set(value); } }
        public string U_PurOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_Returns { get { return Get<string>(); } set { Set(value); } }
        public string U_Other { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
