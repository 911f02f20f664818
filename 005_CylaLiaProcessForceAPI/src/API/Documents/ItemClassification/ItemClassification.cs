/*
 * Declares the item classification record and its user-defined object wrapper in one file. The
 * class maps each interface property onto a field of DORBEFEN_OICL through the base bean's Get and
 * Set.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemClassification
{
    /// <summary>Item classification (UDO DORBEFEN_ItemClass, header DORBEFEN_OICL; fields as the database part declares them).</summary>
    public interface IItemClassification : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        /// <summary>
        /// U_ClsCode and U_ClsName are separate fields from Code and Name, and nothing here copies
        /// one into the other.
        /// </summary>
        string U_ClsCode { get; set; }
        string U_ClsName { get; set; }
        string U_GrpCode { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// These document fields are typed as string, not YesNoType, so callers get the stored
        /// value with no conversion.
        /// </summary>
        string U_ProdOrders { get; set; }
        string U_ShipDoc { get; set; }
        string U_PickLists { get; set; }
        string U_MSDS { get; set; }
        string U_PurOrders { get; set; }
        string U_Returns { get; set; }
        string U_Other { get; set; }
    }

    [UDOObject(ObjectTypes.ItemClassification, ObjectTypes.DORBEFEN_TItemClassification)]
    public class ItemClassification : UDOBean, IItemClassification
    {
        /// <summary>
        /// The constructor adds nothing to the base bean. The token passed in is what every read
        /// and write of this object uses.
        /// </summary>
        public ItemClassification(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItemClass"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OICL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ClsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ClsName { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The group code is stored as given, and this class does not look it up among the
        /// classification groups.
        /// </summary>
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ProdOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_ShipDoc { get { return Get<string>(); } set { Set(value); } }
        public string U_PickLists { get { return Get<string>(); } set { Set(value); } }
        public string U_MSDS { get { return Get<string>(); } set { Set(value); } }
        public string U_PurOrders { get { return Get<string>(); } set { Set(value); } }
        public string U_Returns { get { return Get<string>(); } set { Set(value); } }
        public string U_Other { get { return Get<string>(); } set { Set(value); } }
    }
}
