/*
 * Gives typed access to an item phrase record: a header with no child tables, every property read
 * and written through the base's Get and Set. It carries the same document fields as the item
 * group record (ProdOrders, ShipDoc, PickLists, MSDS, PurOrders, Returns, Other, Remarks). In
 * place of the group's own code and name it has U_PhCode and U_PhName, and U_GrpCode is an
 * ordinary field here.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemPhrase
{
    /// <summary>Item phrase (UDO DORBEFEN_OIPhra, header DORBEFEN_OIPH; fields as the database part declares them).</summary>
    public interface IItemPhrase : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_PhCode { get; set; }
        string U_PhName { get; set; }
        string U_ProdOrders { get; set; }
        string U_GrpCode { get; set; }
        string U_ShipDoc { get; set; }
        string U_PickLists { get; set; }
        string U_MSDS { get; set; }
        string U_PurOrders { get; set; }
        string U_Returns { get; set; }
        string U_Remarks { get; set; }
        string U_Other { get; set; }
    }

    [UDOObject(ObjectTypes.ItemPhrase, ObjectTypes.ItemPhraseUDO, ObjectTypes.otItemPhrase)]
    public class ItemPhrase : UDOBean, IItemPhrase
    {
        /// <summary>
        /// The token is passed to the base unchanged; no child collection is created.
        /// </summary>
        public ItemPhrase(string token) : base(token)
        {
        }

        /// <summary>
        /// The UDO code (DORBEFEN_OIPhra) is not the header table name (DORBEFEN_OIPH), so the two
        /// overrides return different strings and must not be merged.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OIPhra"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIPH"; }
        }

        /// <summary>
        /// All thirteen accessors are strings and give the base only the value or the requested
        /// type, so which field each reaches is left to the base class.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_PhCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PhName { get { return Get<string>(); } set { Set(value); } }
        public string U_ProdOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ShipDoc { get { return Get<string>(); } set { Set(value); } }
        public string U_PickLists { get { return Get<string>(); } set { Set(value); } }
        public string U_MSDS { get { return Get<string>(); } set { Set(value); } }
        public string U_PurOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_Returns { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Other { get { return Get<string>(); } set { Set(value); } }
    }
}
