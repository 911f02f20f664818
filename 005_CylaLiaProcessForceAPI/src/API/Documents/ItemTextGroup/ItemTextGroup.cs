/*
 * Maps the item text group UDO onto a single header table with five string fields, read and
 * written through Get and Set, and no child lines.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemTextGroup
{
    /// <summary>Item text group (UDO DORBEFEN_ItemTxtGrp, header DORBEFEN_ItemTxtGrp; fields as the database part declares them).</summary>
    public interface IItemTextGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_GrpName { get; set; }
        string U_GrpDescription { get; set; }
    }

    [UDOObject(ObjectTypes.ItemTextGroup)]
    public class ItemTextGroup : UDOBean, IItemTextGroup
    {
        public ItemTextGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItemTxtGrp"; }
        }

        public override string TableName
        {
            // The table name is the same string as the UDO code, DORBEFEN_ItemTxtGrp, whereas in
            // ItemText and ItemPropertyGroup the two differ.
            get { return "DORBEFEN_ItemTxtGrp"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpDescription { get { return Get<string>(); } set { Set(value); } }
    }
}
