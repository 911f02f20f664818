using CylaLia.ProcessForce.API.Core;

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
            subgroups = RegisterChild(new ItemPropertyGroupSubgroups(this), "Subgroups");
        }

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
